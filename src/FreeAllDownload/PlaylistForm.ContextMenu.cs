/*
 * Drives the playlist form's context menu and the small handlers behind its items.
 * UpdateContextMenuState runs as the menu opens and enables each entry from the selection, the
 * state of currentItem and the playlist size. The handlers copy titles or URLs, open URLs in the
 * browser, export URLs to a file, pass URLs to redownloadHandler, remove rows and open an item's
 * output folder. All of them act on the list returned by GetSelectedVideoItems. Rows live in
 * itemListView for a large playlist (IsLargePlaylist) and in downloadView otherwise, so code that
 * touches rows directly branches on that test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using VideoDownloader;

namespace FreeAllDownload
{
    public partial class PlaylistForm: LocalizableForm, IPlaylist
    {
        /// <summary>
        /// Runs as the menu opens, since CancelEventArgs comes from the Opening event. It first
        /// selects the row under the cursor, so a right-click on an unselected row counts that row
        /// in nSelected below.
        /// </summary>
        private void UpdateContextMenuState(object sender, CancelEventArgs e)
        {
            downloadView.SelectItemAtPoint(WinApi.GetCursorPos());

            int nSelected = GetSelectedVideoItems().Count;

            menuClearList.Enabled = false;
            menuCheckNotOnDisk.Enabled = false;
            menuDelete.Enabled = (nSelected > 0);
            // Retrying failed items needs CheckHelperState(currentItem) to be false and at least
            // one failed item; sorting below uses the same CheckHelperState test.
            menuDownloadFailedAgain.Enabled = !CheckHelperState(currentItem) && HasFailedItems();
            menuGoToCurrent.Enabled = currentItem.State == DliItem.ItemState.Processing;
            menuOpenItemFolder.Enabled = (nSelected > 0);
            menuCopyTitles.Enabled = (nSelected > 0);
            menuCopyUrl.Enabled = (nSelected > 0);
            helpMenuItem.Enabled = (playlistInfo.SubItems.Count > 0);
            // Export needs at least one playlist sub-item and non-empty search box text.
            menuExportUrls.Enabled = playlistInfo.SubItems.Count > 0 && !String.IsNullOrEmpty(searchBox.Text);
            menuOpenFile.Enabled = IsSingleCompletedItemSelected();

            // Only a currentItem in the Ready state enables the check and uncheck entries.
            bool bReady = currentItem.State == DliItem.ItemState.Ready && playlistInfo.SubItems.Count >= 0;
            menuCheckAll.Enabled = bReady;
            menuCheckAvailable.Enabled = bReady;
            menuUncheckAll.Enabled = bReady;

            sortMenu.Enabled = !CheckHelperState(currentItem);

            // Reads menuCheckAvailable.Enabled, so this must stay after bReady has been applied to it
            // above.
            bool bCanMove = menuCheckAvailable.Enabled && NoSelectedItemFinished();
            menuCheckSelected.Enabled = bCanMove;
            menuUncheckSelected.Enabled = bCanMove;
            menuInvertChecks.Enabled = bCanMove;

            tagsMenuItem.Enabled = (nSelected > 0);
        }

        /// <summary>
        /// Returns false as soon as one selected item is Completed, Failed or Cancelled. With
        /// nothing selected the loop is skipped and the result is true, so bCanMove then depends
        /// only on bReady.
        /// </summary>
        private bool NoSelectedItemFinished()
        {
            foreach (DliItem theLi in GetSelectedVideoItems())
            {
                if (theLi.State == DliItem.ItemState.Completed ||
                    theLi.State == DliItem.ItemState.Failed ||
                    theLi.State == DliItem.ItemState.Cancelled)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only for exactly one selected item that is Completed; two selected Completed items
        /// give false.
        /// </summary>
        private bool IsSingleCompletedItemSelected()
        {
            if (GetSelectedVideoItems().Count != 1)
            {
                return false;
            }

            return GetSelectedVideoItems()[0].State == DliItem.ItemState.Completed;
        }

        private void CopySelectedTitles(object sender, EventArgs e)
        {
            if (GetSelectedVideoItems().Count == 0)
            {
                return;
            }

            // Any exception, such as a clipboard failure, is swallowed, so nothing is copied and
            // no message is shown.
            try
            {
                // The newline goes before every title except while the text is still empty, so
                // titles A and B give "A", a newline, then "B", with no trailing line break.
                string sLinks = "";
                foreach(DliItem li in GetSelectedVideoItems())
                {
                    if (!String.IsNullOrEmpty(sLinks))
                    {
                        sLinks += System.Environment.NewLine;
                    }

                    sLinks += li.Title;
                }

                Clipboard.SetText(sLinks);
            }
            catch (Exception)
            {
            }
        }

        private void CopySelectedUrls(object sender, EventArgs e)
        {
            if (GetSelectedVideoItems().Count == 0)
            {
                return;
            }

            try
            {
                // Joins URLs the same way CopySelectedTitles joins titles.
                string sLinks = "";
                foreach(DliItem li in GetSelectedVideoItems())
                {
                    if (!String.IsNullOrEmpty(sLinks))
                    {
                        sLinks += System.Environment.NewLine;
                    }

                    sLinks += li.Url;
                }

                Clipboard.SetText(sLinks);
            }
            catch (Exception)
            {
            }
        }

        private void OpenSelectedUrlsInBrowser(object sender, EventArgs e)
        {
            if (GetSelectedVideoItems().Count == 0)
            {
                return;
            }

            // URLs open one by one in selection order. A nonzero result from OpenUrlInBrowser logs
            // an error with the URL between two string-table texts and the loop goes on. An empty
            // URL ends the method, so later selected items are not opened.
            foreach (DliItem li in GetSelectedVideoItems())
            {
                string strUrl = li.Url;

                if (String.IsNullOrEmpty(strUrl))
                {
                    return;
                }

                if (NetUtils.OpenUrlInBrowser(strUrl) != 0)
                {
                    logWriter.Error(StringTable.StringTable.Lookup(44374) + strUrl + StringTable.StringTable.Lookup(44416));
                }
            }
        }

        /// <summary>
        /// Writes the URL of every playlist sub-item, not only the selected ones, each formatted
        /// with a string-table format. Cancelling the dialog writes nothing.
        /// </summary>
        private void ExportUrlsToFile(object sender, EventArgs e)
        {
            if (exportSaveDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            for (int index = 0; index < playlistInfo.SubItems.Count; index++)
            {
                sb.AppendFormat(StringTable.StringTable.Lookup(44444), playlistInfo.SubItems[index].Url);
            }

            // StreamWriter(path) creates the file or overwrites an existing one.
            StreamWriter writer = new StreamWriter(exportSaveDialog.FileName);
            writer.Write(sb.ToString());
            writer.Close();

            sb.Length = 0;
            sb.Capacity = 0;
            sb = null;
        }

        void SendSelectedUrls(object sender, EventArgs e)
        {
            // Each selected URL is passed to redownloadHandler in turn; a null handler makes this
            // do nothing.
            foreach (DliItem li in GetSelectedVideoItems())
            {
                if (redownloadHandler != null)
                {
                    redownloadHandler(li.Url);
                }
            }
        }

        private void RemoveSelectedItems(object sender, EventArgs e)
        {
            // With no selection, the focused row is removed instead. Its index comes from
            // itemListView.FocusedItem for a large playlist and from downloadView.FocusedIndex
            // otherwise; -1 means no focused row, so nothing is removed.
            if (GetSelectedVideoItems().Count == 0)
            {
                int isel = IsLargePlaylist()
                    ? (itemListView.FocusedItem != null ? itemListView.FocusedItem.Index : -1)
                    : downloadView.FocusedIndex;

                if (isel != -1)
                {
                    if (IsLargePlaylist())
                    {
                        itemListView.Items.RemoveAt(isel);
                    }
                    else
                    {
                        downloadView.Items.Remove(downloadView.Items[isel], false);
                    }
                }
            }
            else
            {
                // The inner loop reads GetSelectedVideoItems() again on every pass and does not
                // use locLi.
                foreach (DliItem locLi in GetSelectedVideoItems())
                {
                    int index = 0;

                    while (index < GetSelectedVideoItems().Count)
                    {
                        var li = GetSelectedVideoItems()[index];

                        if (IsLargePlaylist())
                        {
                            // The row of li is the selected row at the same place in the selection.
                            int job = itemListView.SelectedItems[index].Index;
                            itemListView.Items.RemoveAt(job);
                        }
                        else
                        {
                            downloadView.Items.Remove(li, false);
                        }

                        index++;
                    }
                }
            }

            // Refreshes the counts and the select-all checkbox after rows are removed.
            UpdateVideosInfo();
            UpdateSelectAllState();
        }

        private void ClearAndReloadItems(object sender, EventArgs e)
        {
            {
                // An empty playlist returns here, before the views are cleared and before
                // UpdateVideosInfo runs.
                if (playlistInfo.SubItems.Count == 0)
                {
                    return;
                }

                downloadView.Items.Clear();
                itemListView.Items.Clear();
                UpdateSelectAllState();
            }

            UpdateVideosInfo();
        }

        private void OpenSelectedItem(object sender, EventArgs e)
        {
            if (GetSelectedVideoItems().Count == 0)
            {
                return;
            }

            // Only the first selected item is used, even when several are selected.
            DliItem li = GetSelectedVideoItems()[0];

            {
                OpenItemOutputFolder(li);
                return;
            }
        }

        /// <summary>
        /// Tries the converted output file first, then the downloaded file, and opens the folder
        /// containing whichever exists. Failing that, it opens the item's OutputFolder if it
        /// exists, then strFile if that path is a directory, and finally the OutputFolder setting
        /// from propsProvider.
        /// </summary>
        private void OpenItemOutputFolder(DliItem li)
        {
            DliItemInfo pti;

            // Without item info there is no path to open, so nothing happens.
            if (!DownloadHelpers.TryGetItemInfo(li, out pti))
            {
                return;
            }

            string strFile = pti.OutputFileNameAfterConversion;
            if (!File.Exists(strFile))
            {
                strFile = pti.OutputFileNameAfterDownloading;
            }

            if (File.Exists(strFile))
            {
                FileUtils.OpenContainingFolder(strFile);
                return;
            }

            string strFolder;
            if (Directory.Exists(pti.OutputFolder))
            {
                strFolder = pti.OutputFolder;
            }
            else if (Directory.Exists(strFile))
            {
                strFolder = strFile;
            }
            else
            {
                strFolder = propsProvider.getString(Defs.PN.OutputFolder.ToString());
            }

            FileUtils.OpenDirectory(strFolder);
        }

        private void OnMenuDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Sends downloadView the Activated parent event when the drop-down closes.
            downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
        }

        private void OnSimplifiedCheckChanged(object sender, EventArgs e)
        {
            // The select-all checkbox sets every item's check state to match its own.
            SetAllItemsChecked(selectAllCheckBox.Checked, false);
            return;
        }

        private void OnConfirmClicked(object sender, EventArgs e)
        {
            // Setting DialogResult on a modally shown form closes it with OK.
            this.DialogResult = DialogResult.OK;
        }

        private System.Windows.Forms.Control GetPlaylistControl()
        {
            // A large playlist (IsLargePlaylist) uses itemListView; otherwise downloadView is used.
            if (IsLargePlaylist())
            {
                return itemListView;
            }

            return downloadView;
        }
    }
}
