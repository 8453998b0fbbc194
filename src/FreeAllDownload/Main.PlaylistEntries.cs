/*
 * Manages the download list entries in the main form. It removes entries, either a chosen set or
 * everything that was not restored, after stopping the download, detection and conversion helpers.
 * For a playlist it builds one child entry per "url:::"-separated record and gives each default
 * tag settings. It then starts a background thread that fetches the children's thumbnails and
 * either queues each child for detection or, in test-log mode, writes a test result instead. Later
 * helpers collect the output files of completed entries that contain video, roll the children's
 * states up into their playlist, and update progress and status text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using System.Threading;
using System.IO;
using AlnoZa.AppFxApi;
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.Presets;
using AlnoZa.VideoUtils;
using AlnoZa.YouTubeResources;
using AlnoZa.SlibPinv;
using VideoDownloader;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Removes entries from the list, then restores a selection, updates the sleep, status and
        /// save state, and arms the idle timer once the list is empty.
        /// </summary>
        private void RemoveItemsFromView(IList<DliItem> itemsToRemove)
        {
            Log.Debug("RA removing...");

            // A null list means remove everything: running helper tasks are dropped first, then
            // every entry not found in downloadQueue.RestoredItems is removed.
            if (itemsToRemove == null)
            {
                LogItemMessage("Stopping downloader tasks first...", null);
                if (!GetDownloadHelper().IsFinished)
                {
                    GetDownloadHelper().RemoveAllTasks();
                }

                if (!GetDetectHelper().IsFinished)
                {
                    GetDetectHelper().RemoveAllTasks();
                }

                if (!GetConverter().isFinished)
                {
                    GetConverter().removeAllTasks();
                }

                itemsToRemove = new List<DliItem>();
                foreach (DliItem item in downloadView.Items)
                {
                    if (!downloadQueue.RestoredItems.Contains(item))
                    {
                        itemsToRemove.Add(item);
                    }
                }
            }

            // Returns early on an empty list, so itemsToRemove[0] below is only read when at least
            // one entry exists.
            if (itemsToRemove.Count == 0) return;

            int startPosToSelect = -1;
            // The selection is only moved when several entries go or the single removed entry was
            // selected. The index of the last removed entry is kept and later clamped. For
            // example, with five entries and the last two removed, the saved index is 4; three
            // remain, so it is clamped to 2 and the new last entry is selected.
            if (itemsToRemove.Count > 1 || downloadView.SelectedItems.Contains(itemsToRemove[0]))
            {
                startPosToSelect = downloadView.Items.IndexOf(itemsToRemove[itemsToRemove.Count - 1]);
            }
            // Display updates are turned off around the loop and turned back on afterwards, so the
            // view redraws once rather than after every removal.
            downloadView.ShowItems(false);
            foreach (DliItem itemToRemove in itemsToRemove)
            {
                RemoveItem(itemToRemove, true);
            }
            downloadView.ShowItems(true);
            downloadView.Refresh(true);

            // A focused list keeps its focused row selected; otherwise the saved index is used,
            // but only if entries remain.
            if (downloadView.Focused && downloadView.FocusedIndex >= 0)
            {
                downloadView.SelectItem(downloadView.Items[downloadView.FocusedIndex]);
            }
            else if (downloadView.Items.Count != 0 && startPosToSelect >= 0)
            {
                if (startPosToSelect >= downloadView.Items.Count)
                {
                    startPosToSelect = downloadView.Items.Count - 1;
                }
                downloadView.SelectItem(downloadView.Items[startPosToSelect]);
            }

            UpdateControls();

            // Pending work is read from whether items are in progress. With none left, the
            // system is allowed to sleep again.
            hasPendingItems = HasItemsInProgress();
            if (!hasPendingItems)
            {
                int x = SysUtils.ActivateSystemSleep();
                Log.Debug("prevent sleeping state: " + x);
            }

            UpdateStatusBar();
            SaveAndRefreshList();

            // When the list becomes empty, the idle timer is armed; its tick handler disables it
            // again, so it fires only once.
            if (downloadView.Items.Count == 0)
            {
                idleTimer.Enabled = true;
            }
            GC.Collect();
            Log.Debug("RA removed");
        }

        /// <summary>
        /// One-shot handler: it turns its own timer off before refreshing the program links, so
        /// each arming gives a single refresh.
        /// </summary>
        private void OnIdleTimerTick(object sender, EventArgs e)
        {
            (sender as System.Windows.Forms.Timer).Enabled = false;
            UpdateProgramLinks();
        }

        /// <summary>
        /// Does nothing if no entry has the given id; otherwise it takes the entry out of the view
        /// and refreshes the status bar.
        /// </summary>
        private void RemoveItemById(ulong id)
        {
            if (Log.IsDebugEnabled) { Log.Debug("RA FreeAllDownload.Main.clearViewAndStartAgain removing item "); }

            DliItem item;
            if (!TryGetItemById(id, out item)) return;

            downloadView.Items.Remove(item, false);

            UpdateStatusBar();
        }

        /// <summary>
        /// Gives an entry default conversion tags only when it has none yet, so existing tag
        /// settings are never overwritten. The title is used only if the UseYTTitle preference is
        /// on, and the year only if the current-year preference is on. The track number is always
        /// 1. UserData must be a DliItemInfo, or the cast yields null and the member access throws.
        /// </summary>
        private void ApplyConversionTags(DliItem item)
        {
            AlnoZa.Utils.ConversionInfo conversionInfo = null;

            if ((item.UserData as DliItemInfo).ConvItem == null)
            {
                conversionInfo = new AlnoZa.Utils.ConversionInfo();
                conversionInfo.Title = GetProvider().getBool(Main.PreferenceKeys.UseYTTitle.ToString()) ? item.Title : "";
                conversionInfo.AttachPicture = GetProvider().getBool(Defs.PN.AddArtwork.ToString());
                conversionInfo.Comment = GetProvider().getString(Defs.PN.DefaultComment.ToString());
                conversionInfo.Year = GetProvider().getBool(Defs.PN.WriteCurrentYearToTags.ToString()) ? GetCurrentTime().Year.ToString() : "";
                conversionInfo.Track = 1;
                ConversionItem convItem = new ConversionItem("", "", conversionInfo, null, new TagsFormStateData());
                (item.UserData as DliItemInfo).ConvItem = convItem;
            }
        }

        /// <summary>
        /// Fills a playlist entry with one child per record in urls and starts thumbnail loading.
        /// It then queues detection for each child, or writes a test result instead when test logs
        /// and fast mode are both on.
        /// </summary>
        private void AddPlaylistEntries(DliItem item, IList<string> urls, Image thumbnail)
        {
            DliItemInfo itemInfo;
            if (!DownloadHelpers.TryGetItemInfo(item, out itemInfo)) return;

            int formatForPlaylist = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            itemInfo.DefaultFormatForPlaylist = formatForPlaylist;
            // The playlist title is made into a safe name with trailing dots stripped, and it
            // becomes a subfolder of the output folder only when CreateFolderForPlaylist is on.
            string playlistFolderName = FileUtils.MakeSafeName(item.Title);
            playlistFolderName = playlistFolderName.TrimEnd(".".ToCharArray());
            itemInfo.OutputFolder = GetProvider().getBool(Main.PreferenceKeys.CreateFolderForPlaylist.ToString()) ?
                Path.Combine(GetProvider().getString(Defs.PN.OutputFolder.ToString()), playlistFolderName) : GetProvider().getString(Defs.PN.OutputFolder.ToString());

            ApplyConversionTags(item);

            DliItemInfo currentInfo = (DliItemInfo)item.UserData;
            for (int i = 0; i < urls.Count; i++)
            {
                string urlMix = urls[i];
                List<string> urlSeparator = new List<string>() { "url:::" };
                // Each record is split on "url:::" into fields: the address, title, duration in
                // seconds and thumbnail. Missing trailing fields are skipped. For example,
                // "abc12url:::Songurl:::215" gives a title of "Song" and a duration of 215.
                List<string> urlElements = new List<string>(urlMix.Split(urlSeparator.ToArray(), StringSplitOptions.None));
                DliItem flavorItem = new DliItem(DliItem.ItemKind.Video);
                // Facebook, Vimeo and SoundCloud records already hold a usable address; any other
                // type passes the first field through yt.makeVideoUrl.
                if (currentInfo.UrlType == UrlType.Facebook || currentInfo.UrlType == UrlType.Vimeo || currentInfo.UrlType == UrlType.SoundCloud)
                {
                    flavorItem.Url = urlElements[0];
                }
                else
                {
                    flavorItem.Url = yt.makeVideoUrl(urlElements[0], false);
                }
                if (urlElements.Count > 1)
                {
                    flavorItem.Title = urlElements[1];
                }
                int nDur;
                // An unparsable, zero or negative duration leaves the child's duration at its
                // default.
                if (urlElements.Count > 2 && int.TryParse(urlElements[2], out nDur) && nDur > 0)
                {
                    flavorItem.Duration = nDur;
                }
                if (urlElements.Count > 3)
                {
                    // A thumbnail address starting with "./" gets "http:" prepended; any other
                    // address is kept as given.
                    flavorItem.ThumbnailUrl = (urlElements[3].StartsWith("./") ? "http:" : "") + urlElements[3];
                }
                flavorItem.State = DliItem.ItemState.Ready;
                flavorItem.Thumbnail = null;
                // Children are created ready and checked, and they are marked as detected, in
                // full-download mode and part of a playlist. They share the parent's output folder
                // and carry a 1-based position and the parent's id.
                DliItemInfo userData = new DliItemInfo(0, null);
                flavorItem.UserData = userData;
                flavorItem.Checked = true;
                userData.BelongsToPlaylist = true;
                userData.FullDownloadMode = true;
                userData.InfoDetectedSuccessfully = true;
                userData.OutputFolder = itemInfo.OutputFolder;
                userData.VideoIndex = i + 1;
                userData.ParentId = itemInfo.Id;
                itemInfo.AddSubItem(flavorItem);

                ApplyConversionTags(flavorItem);
            }

            // Every child starts checked, so the checked count equals the child count; the total
            // duration is truncated to whole seconds.
            item.VideoCount = itemInfo.SubItems == null ? 0 : itemInfo.SubItems.Count;
            item.CheckedVideoCount = item.VideoCount;
            item.Duration = (int)itemInfo.SelectedVideosDuration;
            (item.UserData as DliItemInfo).ItemsReadyToDownload = false;

            // Thumbnails are fetched on a separate thread so the playlist can be shown without
            // waiting for them.
            Thread bgThread = new Thread(new ParameterizedThreadStart(RunDetectionThread));
            bgThread.Start(item);

            // Test Results
            if (GetProvider().@get(Main.PreferenceKeys.EnableTestLogs.ToString(), 0) == 1 && CommandLineHelper.Fast)
            {
                TestResult result = TestResult.DetectionSuccess;

                if (CommandLineHelper.RemoveUrlAfterProcessing)
                {
                    try
                    {
                        // A failure while removing still writes the test result, with false passed
                        // as its last argument instead of true.
                        RemoveItemsFromView(new List<DliItem>() { item });
                        WriteTestLog(item, result, true);
                    }
                    catch (Exception)
                    {
                        WriteTestLog(item, result, false);
                    }
                }
                else
                {
                    WriteTestLog(item, result, true);
                }

                if (!HasItemsInProgress() && CommandLineHelper.Exit)
                {
                    System.Windows.Forms.Application.Exit();
                }
            }
            else
            {
                foreach (DliItem flavorItem in itemInfo.SubItems)
                {
                    // Each child is queued separately for detection, with -1 as the last argument.
                    GetDetectHelper().AddTask(flavorItem, VideoDownloadHelper.Mode.Detect, -1);
                }
            }
        }

        /// <summary>
        /// Downloads thumbnails for the children of a playlist entry. The lock on workerToken lets
        /// only one such pass run at a time. The children are copied into a new list before the
        /// loop, so the loop walks a fixed snapshot.
        /// </summary>
        private void RunDetectionThread(object p)
        {
            Log.Debug("RA FreeAllDownload.Main.updatePlaylistThumbnail");

            lock (workerToken)
            {
                DliItem playlistItem = p as DliItem;
                if (playlistItem != null)
                {
                    DliItemInfo playlistItemInfo = playlistItem.UserData as DliItemInfo;
                    List<DliItem> subitems = new List<DliItem>();
                    subitems.AddRange(playlistItemInfo.SubItems);

                    foreach (DliItem flavorItem in subitems)
                    {
                        // WaitOne(0) polls the exit event without blocking; the loop stops on
                        // application exit or once the playlist has been removed from the view.
                        if (appExitRequestedEvent.WaitOne(0)) break;
                        if (!downloadView.Items.Contains(playlistItem)) break;
                        DownloadHelpers.DownloadThumbnail(flavorItem);
                    }
                }
            }

            Log.Debug("RA FreeAllDownload.Main.updatePlaylistThumbnail end");
        }

        /// <summary>
        /// Walks activeItems from last to first, so paths come out in reverse list order. For each
        /// completed entry it adds the output file if the file exists and
        /// VideoFunctions.containsVideoStream accepts it. For a multi-entry, each completed child
        /// is checked this way instead; children that are not completed are skipped.
        /// </summary>
        private IList<string> GetCompletedOutputFiles()
        {
            if (Log.IsDebugEnabled) { Log.Debug("GetFilePathsForTags"); }
            string outputFileIsNotExistLogMessage = "Output file {0} is not exist";
            List<string> paths = new List<string>();
            for (int i = activeItems.Count - 1; i >= 0; i--)
            {
                DliItem item = activeItems[i];
                DliItemInfo info;
                if (item.State == DliItem.ItemState.Completed && DownloadHelpers.TryGetItemInfo(item, out info))
                {
                    if (item.IsMultiItem)
                    {
                        DliItemInfo subItemInfo;
                        foreach (DliItem subItem in info.SubItems)
                        {
                            if (DownloadHelpers.TryGetItemInfo(subItem, out subItemInfo)
                                && subItem.State == DliItem.ItemState.Completed
                                && File.Exists(subItemInfo.OutputFileNameAfterDownloading))
                            {
                                if (VideoFunctions.containsVideoStream(subItemInfo.OutputFileNameAfterDownloading))
                                {
                                    paths.Add(subItemInfo.OutputFileNameAfterDownloading);
                                }
                                else
                                {
                                    Log.Debug(string.Format(outputFileIsNotExistLogMessage, subItemInfo.OutputFileNameAfterDownloading));
                                }
                            }
                        }
                    }
                    else
                    {
                        if (File.Exists(info.OutputFileNameAfterDownloading))
                        {
                            if (VideoFunctions.containsVideoStream(info.OutputFileNameAfterDownloading))
                            {
                                paths.Add(info.OutputFileNameAfterDownloading);
                            }
                            else
                            {
                                Log.Debug(string.Format(outputFileIsNotExistLogMessage, info.OutputFileNameAfterDownloading));
                            }
                        }
                    }
                }
            }

            return paths;
        }

        /// <summary>
        /// Rolls a multi-entry's children up into one final state. Children still pending (Ready,
        /// PreReady, Opening) are cancelled, with their stream definitions cleared and a date
        /// stamped. Children in other states, such as Downloading, are left as they are.
        /// </summary>
        private void UpdateItemStateFromChildren(DliItem playlistItem)
        {
            if (Log.IsDebugEnabled) { Log.Debug("FreeAllDownload.Main.detectMultipleUrlsResult"); }

            DliItemInfo playlistInfo;
            if (!DownloadHelpers.TryGetItemInfo(playlistItem, out playlistInfo)) return;

            if (playlistItem.IsMultiItem)
            {
                bool succededFlavors = false;
                bool failedFlavors = false;
                string statusText = "";
                foreach (DliItem flavorItem in playlistInfo.SubItems)
                {
                    if (flavorItem.State == DliItem.ItemState.Completed)
                    {
                        succededFlavors = true;
                    }
                    else if (flavorItem.State == DliItem.ItemState.Ready
                        || flavorItem.State == DliItem.ItemState.PreReady
                        || flavorItem.State == DliItem.ItemState.Opening)
                    {
                        (flavorItem.UserData as DliItemInfo).StreamDefs = null;
                        StampDownloadDate(flavorItem);
                        flavorItem.State = DliItem.ItemState.Cancelled;
                    }
                    else if (flavorItem.State == DliItem.ItemState.Failed)
                    {
                        // The error fields and status text come from the failed child visited
                        // last, so a later failure overwrites an earlier one.
                        playlistInfo.LastError = (flavorItem.UserData as DliItemInfo).LastError;
                        playlistInfo.LastErrorMessage = (flavorItem.UserData as DliItemInfo).LastErrorMessage;
                        statusText = flavorItem.Status;
                        failedFlavors = true;
                    }
                }

                // The failure status text is shown on the playlist only when no child succeeded.
                if (!succededFlavors && failedFlavors)
                {
                    playlistItem.Status = statusText;
                }

                // Any completed child makes the playlist Completed; otherwise any failure makes it
                // Failed, and otherwise it is Cancelled. For example, children Completed, Failed
                // and Ready give a Completed playlist, with the Ready child cancelled.
                playlistItem.State = succededFlavors ? DliItem.ItemState.Completed : failedFlavors ? DliItem.ItemState.Failed : DliItem.ItemState.Cancelled;

                if (succededFlavors)
                {
                    StampDownloadDate(playlistItem);
                }
            }

            if (Log.IsDebugEnabled) { Log.Debug("FreeAllDownload.Main.detectMultipleUrlsResult end"); }
        }

        /// <summary>
        /// Progress is applied only while an entry is downloading, converting or processing. A
        /// multi-entry that is still opening also counts, unless disableProgressCheck is set.
        /// </summary>
        private void UpdateItemProgress(DliItem e, float progress, bool disableProgressCheck = false)
        {
            if (e.State == DliItem.ItemState.Downloading
                || e.State == DliItem.ItemState.Converting
                || e.State == DliItem.ItemState.Processing
                || (e.State == DliItem.ItemState.Opening && e.IsMultiItem && !disableProgressCheck))
            {
                e.Progress = progress > 1f ? progress : 1f;
            }
        }

        /// <summary>
        /// Only multi-entries are updated here. Their progress is computed over the children,
        /// taking into account whether conversion is enabled. Stored progress is clamped at 0,
        /// while the status text uses the unclamped value.
        /// </summary>
        private void RefreshItemStatus(DliItem e)
        {
            if (!e.IsMultiItem) return;

            float progress = DownloadHelpers.CalculateItemProgress(e, GetProvider().getBool(Main.PreferenceKeys.ConversionNeeded.ToString()));
            e.Progress = progress > 0f ? progress : 0f;
            e.Status = string.Format(Loc.Get("i18n_aiStatusDownloading"), progress);
        }
    }
}
