/*
 * Bulk commands on the download list: clearing, stopping active items, resuming, pausing and
 * removing. ClearAllDownloads, ResumeItems and PauseItems take an optional item, and with null
 * they act on every row of downloadView. Work is passed to the download helper, detect helper and
 * converter, and afterwards the status bar and command state are refreshed. RemoveItem also takes
 * the item out of downloadQueue and the queuedItems, activeItems and processedItems collections.
 * It then restarts conversion when downloads are finished, every item is processed and conversion
 * after download is enabled.
 */
#region [Usings]
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

using VideoDownloader;
#endregion


namespace FreeAllDownload
{
  public partial class Main : DvsMain
  {
    #region [ClearAllDownloads]
    /// <summary>
    /// Given an item, the work is handed to CleanUpItem. Given null, all download and conversion
    /// tasks are removed and each row's output files are deleted, then its progress is reset to
    /// zero. Pending work is checked again afterwards, and SysUtils.ActivateSystemSleep may be
    /// called.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ClearAllDownloads(DliItem item)
    {
      if (Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(12272));
      }

      LogItemMessage(StringTable.StringTable.Get(12302), item);

      if (item != null)
      {
        CleanUpItem(item, true);
      }
      else
      {
        GetDownloadHelper().RemoveAllTasks();
        GetConverter().removeAllTasks();

        // The one-second wait sits between removing the tasks and deleting their files.
        Thread.Sleep(1000);

        foreach (DliItem listItem in downloadView.Items)
        {
          if (listItem == null)
          {
            continue;
          }

          if (!listItem.IsMultiItem)
          {
            // Each delete has its own try block, so a failure on the downloaded file does not stop
            // deletion of the converted file or of later rows. Exceptions are swallowed.
            try
            {
              File.Delete((listItem.UserData as DliItemInfo).OutputFileNameAfterDownloading);
            }
            catch { }

            try
            {
              File.Delete((listItem.UserData as DliItemInfo).OutputFileNameAfterConversion);
            }
            catch { }
          }
          else
          {
            // For a multi item, only the files of its checked sub-items are deleted. Its output
            // folder is then passed to CountPatternMatchesInDirectory with false.
            DliItemInfo info = listItem.UserData as DliItemInfo;

            foreach (DliItem subItem in info.CheckedSubItems)
            {
              if (subItem != null)
              {
                try
                {
                  File.Delete((subItem.UserData as DliItemInfo).OutputFileNameAfterDownloading);
                }
                catch { }

                try
                {
                  File.Delete((subItem.UserData as DliItemInfo).OutputFileNameAfterConversion);
                }
                catch { }
              }
            }

            DownloadHelpers.CountPatternMatchesInDirectory(info.OutputFolder, false);
          }

          ResetItemProgress(listItem, 0ul);
        }

        // After the loop, the same call runs once on the output folder preference, this time with
        // true.
        DownloadHelpers.CountPatternMatchesInDirectory(
            GetProvider().getString(Defs.PN.OutputFolder.ToString()), true);
      }

      UpdateStatusBar();
      UpdateCommandState();

      // Work is still pending while items are in progress; the preset combo is only usable when
      // nothing is pending.
      hasPendingItems = HasItemsInProgress();
      SetPresetComboEnabled(!hasPendingItems);

      if (!hasPendingItems)
      {
        // This runs only when no item is left in progress, and the returned state is logged.
        int sleepState = SysUtils.ActivateSystemSleep();
        Log.Debug(string.Format(StringTable.StringTable.Get(12314), sleepState));
      }

      if (Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(12378));
      }
    }
    #endregion

    #region [CollectActiveItems]
    /// <summary>
    /// Rows that are downloading, paused, converting or processing are first copied into a separate
    /// list. ApplyItemState is then called on each with true, so enumeration of downloadView.Items
    /// ends before any of those calls. The download helper is stopped last.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CollectActiveItems()
    {
      if (Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(12408));
      }

      List<DliItem> items = new List<DliItem>();

      foreach (DliItem item in downloadView.Items)
      {
        switch (item.State)
        {
          case DliItem.ItemState.Downloading:
          case DliItem.ItemState.Paused:
          case DliItem.ItemState.Converting:
          case DliItem.ItemState.Processing:
            items.Add(item);
            break;
        }
      }

      foreach (DliItem item in items)
      {
        ApplyItemState(item, true);
      }

      GetDownloadHelper().Stop();

      if (Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(12442));
      }
    }
    #endregion

    #region [ResumeItems]
    /// <summary>
    /// Only items in the Paused state are resumed, whether a single item is given or every row is
    /// scanned when item is null. Unlike PauseItems, this refreshes only the status bar and not the
    /// command state.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ResumeItems(DliItem item)
    {
      if (Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(12476));
      }

      LogItemMessage(StringTable.StringTable.Get(12510), item);

      if (item != null)
      {
        if (item.State == DliItem.ItemState.Paused)
        {
          ResumeDownload(item);
        }
      }
      else
      {
        foreach (DliItem listItem in downloadView.Items)
        {
          if (listItem.State == DliItem.ItemState.Paused)
          {
            ResumeDownload(listItem);
          }
        }
      }

      UpdateStatusBar();

      if (Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(12526));
      }
    }
    #endregion

    #region [PauseItems]
    /// <summary>
    /// With a null item, every row in downloadView is checked against the same state rule.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void PauseItems(DliItem item)
    {
      if (Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(12560));
      }

      LogItemMessage(StringTable.StringTable.Get(12592), item);

      if (item != null)
      {
        // Only an item that is downloading or processing is paused; other states are left as they are.
        if (item.State == DliItem.ItemState.Downloading || item.State == DliItem.ItemState.Processing)
        {
          PauseDownload(item);
        }
      }
      else
      {
        foreach (DliItem listItem in downloadView.Items)
        {
          if (listItem.State == DliItem.ItemState.Downloading || listItem.State == DliItem.ItemState.Processing)
          {
            PauseDownload(listItem);
          }
        }
      }

      UpdateStatusBar();
      UpdateCommandState();

      if (Log.IsDebugEnabled)
      {
        Log.Debug(StringTable.StringTable.Get(12606));
      }
    }
    #endregion

    #region [RemoveItem]
    /// <summary>
    /// When single is true, the download helper, detect helper and converter are left untouched,
    /// and single is passed on to downloadView.Items.Remove.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RemoveItem(DliItem item, bool single = false)
    {
      LogItemMessage(StringTable.StringTable.Get(12638), item);

      DliItemInfo info;

      // A playlist item that is still opening has its parsing stopped through dlhpr before
      // anything else.
      if (DownloadHelpers.TryGetItemInfo(item, out info)
          && item.Kind == DliItem.ItemKind.Playlist
          && item.State == DliItem.ItemState.Opening)
      {
        dlhpr.stopParsingPlaylist(null);
      }

      // Artwork is cleared unless the SaveCover preference is set. LoadItemImages runs in either
      // case.
      if (!GetProvider().getBool(PreferenceKeys.SaveCover.ToString()))
      {
        DownloadHelpers.ClearItemArtworks(item);
      }

      DownloadHelpers.LoadItemImages(item);

      if (!single)
      {
        if (!GetDownloadHelper().IsFinished)
        {
          GetDownloadHelper().RemoveTask(item, false);
        }

        if (!GetDetectHelper().IsFinished)
        {
          GetDetectHelper().RemoveTask(item, false);
        }

        if (!GetConverter().isFinished)
        {
          // For a multi item, the UserData of every checked sub-item is removed in one removeTasks
          // call and the converter is started again. A single item is removed by its own UserData.
          if (item.IsMultiItem)
          {
            IList<object> tasksData = new List<object>();

            foreach (DliItem subItem in info.CheckedSubItems)
            {
              tasksData.Add(subItem.UserData);
            }

            GetConverter().removeTasks(tasksData);
            GetConverter().start();
          }
          else
          {
            GetConverter().removeTask(item.UserData);
          }
        }
      }

      if (item.State == DliItem.ItemState.Opening)
      {
        StopPlaylistParser(item);
      }

      downloadView.Items.Remove(item, single);
      downloadView.Refresh(true);

      downloadQueue.RestoredItems.Remove(item);
      downloadQueue.Items.Remove(item);

      // Selection falls back to the last restored item. For example, with three restored items
      // left it selects index 2, and with none it selects null. The selection is then cleared if
      // that item is no longer in the view.
      downloadQueue.SelectedItem = downloadQueue.RestoredItems.Count == 0
          ? null
          : downloadQueue.RestoredItems[downloadQueue.RestoredItems.Count - 1];

      if (!downloadView.Items.Contains(downloadQueue.SelectedItem))
      {
        downloadQueue.SelectedItem = null;
      }

      queuedItems.Remove(item);
      activeItems.Remove(item);
      processedItems.Remove(item);

      // Conversion restarts only when all four conditions hold.
      if (GetDownloadHelper().IsFinished
          && AreAllItemsProcessed()
          && GetProvider().getBool(PreferenceKeys.ConversionAfterDownload.ToString())
          && GetConverter().isQueuedTasks())
      {
        GetConverter().start();
      }
    }
    #endregion
  }
}
