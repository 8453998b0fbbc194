/*
 * Runs the download list's context-menu commands for the Main form: it labels and applies format
 * presets to the selected items, re-queues the selected items or copies their URLs or titles,
 * opens them in a browser, reloads the list from backup and clears history. A preset menu item
 * carries its Preset in Tag, and that preset's index in presets.Presets is what gets applied, so
 * the menu and that list must stay in step. Commands that act on several items join each item's
 * text with a separator from the string table, then pass the result to ProcessUrls or the
 * clipboard.
 */
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using VideoDownloader;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region Private methods

        /// <summary>
        /// Starts from the preset's name and appends a suffix when the lower-cased extension equals
        /// one string-table entry, then formats that name together with the description.
        /// </summary>
        private static string BuildPresetLabel(object e)
        {
            string s = ((Preset)e).Name;
            if (((Preset) e).Extension.ToLower() == StringTable.StringTable.Get(13332))
            {
                s += StringTable.StringTable.Get(13342);
            }
            return string.Format(StringTable.StringTable.Get(13350), s, ((Preset) e).Description);
        }

        private void OnPresetMenuItemClick(object sender, EventArgs e)
        {
            Preset preset = (sender as ToolStripMenuItem).Tag as Preset;
            if (preset == null)
                return;
            // IndexOf gives -1 when the preset is not in the list, and ApplyPresetToItems then
            // does nothing.
            int formatIndex = presets.Presets.IndexOf(preset);
            ApplyPresetToItems(downloadView.SelectedItems, formatIndex);
        }

        private void ApplyPresetToItems(IList<DliItem> items, int formatIndex)
        {
            if (formatIndex >= 0)
            {
                foreach (DliItem item in items)
                {
                    // Items already in progress keep the format they have.
                    if (!DownloadHelpers.IsItemInProgress(item))
                    {
                        DownloadHelpers.SelectStreamFormat(presets.Presets, formatIndex, item, GetProvider().getBool(PreferenceKeys.PreferMP4.ToString()));
                        // For multi items, the chosen index also becomes the playlist default and
                        // the size estimate is redone, but only when the item's info can be
                        // obtained.
                        if (item.IsMultiItem)
                        {
                            DliItemInfo dliItemInfo;
                            if(DownloadHelpers.TryGetItemInfo(item, out dliItemInfo))
                            {
                                dliItemInfo.DefaultFormatForPlaylist = formatIndex;
                                DownloadHelpers.UpdateEstimatedSize(item, false);
                            }
                        }
                    }
                }
            }
        }

        private void CreatePresetMenuItem(string szText, out ToolStripMenuItem menuItem)
        {
            menuItem = new ToolStripMenuItem();

            menuItem.Size = new Size(164, 22);
            menuItem.Text = szText;
            // The name's suffix is one more than the current drop-down count, so with 3 entries it
            // ends in 4; the item is not added to the menu here.
            menuItem.Name = PresetLabelFormat + (menuPresets.DropDownItems.Count + 1);
        }

		/// <summary>
		/// True when any stream matches both the container format from the preset's extension and
		/// the DR standard derived from its video height; null info or a null or empty stream list
		/// gives false.
		/// </summary>
		private bool HasMatchingStream(Preset p, DliItemInfo itmii)
		{
			if(itmii == null)
				return false;

			if(itmii.StreamDefs == null)
				return false;

            if (itmii.StreamDefs.Count == 0)
                return false;

			foreach(VssHelpers.StreamDef sdef in itmii.StreamDefs)
			{
				if(AlnoZa.Utils.MediaFormatHelper.GetFormatByExt(p.Extension) != sdef.VideoFormat)
					continue;
				if(VssHelpers.GetDRStandard((uint)p.VideoHeight) != sdef.DRStandard)
					continue;
				return true;
			}
			return false;
		}

        private void StartDownload(string str, bool fAutoClose = false, bool fImmediateAdd = false)
        {
            Log.Debug(StringTable.StringTable.Get(13374) + str);
            // A list file (imported, named on the command line or dropped) gives its text.
            string url = (System.IO.File.Exists(str) ? (string)ReadFileText(str) : str).Trim();
            // Input that is empty after Trim is ignored.
            if (!string.IsNullOrEmpty(url))
                ProcessUrls(url, fAutoClose, fImmediateAdd, true, false, false);
            Log.Debug(StringTable.StringTable.Get(13410));
        }

        /// <summary>
        /// Reloads the queue from backup, and the flag decides whether queued downloads are
        /// started.
        /// </summary>
        private void RefreshListView(bool m_lFlag = true)
        {
            if (Log.IsInfoEnabled)
                Log.Info(StringTable.StringTable.Get(13438));

            downloadQueue.LoadFromBackup();

            // Count-change refreshes are suppressed while queued downloads start, then one forced
            // refresh follows.
            downloadView.RefreshUpdateOnItemCountChanged = false;

            if(m_lFlag)
                StartQueuedDownloads();

            downloadView.RefreshUpdateOnItemCountChanged = true;
            downloadView.Refresh(true);

            if (Log.IsInfoEnabled)
                Log.Info(StringTable.StringTable.Get(13472));
        }

        private void OnClearHistoryClick(object sender, EventArgs e)
        {
            ClearHistory();
        }

        private void ClearHistory()
        {
            // A copy is iterated because activeItems is modified inside the loop; items not found
            // in downloadView are stopped but left in activeItems and queuedItems.
            foreach (DliItem item in new List<DliItem>(activeItems))
            {
                item.Stop();
                if (downloadView.Items.IndexOf(item) >= 0)
                {
                    item.Clear();
                    downloadView.Items.Remove(item, false);
                    activeItems.Remove(item);
                    queuedItems.Remove(item);
                }
            }

            downloadQueue.RestoredItems.Clear();

            // Queue items are stopped before the queue is cleared and saved below.
            foreach (DliItem item in downloadQueue.Items)
            {
                item.Stop();
            }

            // The clear time is stored as ticks in the preferences.
            GetProvider().set(PreferenceKeys.LastClearHistoryTme.ToString(), WinApi.GetTimeNow().Ticks);

            UpdateStatusBar();
            downloadView.Refresh();
            downloadQueue.ClearItems();
            downloadQueue.SaveItems(true);
            UpdateCommandState();
        }

        private void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            // The row under the cursor is selected before menu state is computed, so the commands
            // act on that row.
            downloadView.SelectItemAtPoint(WinApi.GetCursorPos());
            UpdateMenuState();
        }

        private void OnRefreshRequested(object sender, EventArgs e)
        {
            RefreshItemList();
        }

        private void DownloadSelectedAgain(object sender, EventArgs e)
        {
            if (downloadView.SelectedItems.Count == 0)
                return;

            string urls = string.Empty;

            foreach (DliItem itm in downloadView.SelectedItems)
            {
                // A separator goes before every URL except the first.
                if (!string.IsNullOrEmpty(urls))
                    urls += StringTable.StringTable.Get(13506);

                urls += itm.Url;
            }

            ProcessUrls(urls, false, false, false, false, false);
        }

        private void CopySelectedTitles(object sender, EventArgs e)
        {
			if(downloadView.SelectedItems.Count == 0)
				return;

            try
            {
			    string copiedTitle = "";

				foreach (DliItem itm in downloadView.SelectedItems)
				{
					string strTitle = itm.Title;

					if(!string.IsNullOrEmpty(copiedTitle))
                        copiedTitle += StringTable.StringTable.Get(13514);

					copiedTitle += strTitle;
				}

				// Any exception while building or copying the text is caught and ignored.
				ClipBoardHelper.SetClipboardText(copiedTitle);
            }
            catch (Exception )
            {
            }
        }

        private void videoItemCopyURLToolStripMenuItem_Click(object sender, EventArgs e)
        {
			if(downloadView.SelectedItems.Count == 0)
				return;

            try
            {
			    string copiedURL = "";

				foreach (DliItem itm in downloadView.SelectedItems)
				{
					string strURL = itm.Url;

					if(!string.IsNullOrEmpty(copiedURL))
                        copiedURL += StringTable.StringTable.Get(13522);

					copiedURL += strURL;
				}

				ClipBoardHelper.SetClipboardText(copiedURL);
            }
            catch (Exception )
            {
            }
        }
        
        private void OpenSelectedInBrowser(object sender, EventArgs e)
        {
            if(downloadView.SelectedItems.Count == 0)
                return;

            foreach (DliItem itm in downloadView.SelectedItems)
            {
                string strURL = itm.Url;

                // The loop ends at the first item with an empty URL, so selected items after it
                // are not opened.
                if (string.IsNullOrEmpty(strURL))
                    return;

                // A nonzero result from the browser call is logged together with the URL.
                if (NetUtils.OpenUrlInBrowser(strURL) != 0)
                    Log.Error(StringTable.StringTable.Get(13530) + strURL + StringTable.StringTable.Get(13572));
            }
        }
        #endregion
    }
}
