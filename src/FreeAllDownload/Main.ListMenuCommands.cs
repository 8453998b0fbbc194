/*
 * Handles the download list's menu and button commands and the main form's load step, working on
 * the shared downloadView list and the preferences provider returned by GetProvider. Open, pause,
 * resume and remove commands act on the selected items, or on the whole list when nothing is
 * selected. Export writes every item's URL to a file, and import passes the chosen file to
 * StartDownload. The load handler reads proxy settings, starts the update check on a worker
 * thread, shows an optional warning and restores the saved window height. UpdateProgramLinks sets
 * the status text and the links on the footer for the running program ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Opens each selected item's downloaded file with the system's default handler.
        /// </summary>
        private void OpenSelectedFiles(object sender, EventArgs e)
        {
            if (downloadView.SelectedItems.Count == 0)
            {
                return;
            }

            foreach (DliItem item in downloadView.SelectedItems)
            {
                string fileName = (item.UserData as DliItemInfo).OutputFileNameAfterDownloading;
                ProcessStartInfo startInfo;
                // An empty name ends the whole method, not just this item, so selected items after
                // it are not opened.
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                startInfo = new ProcessStartInfo(fileName);
                startInfo.WindowStyle = ProcessWindowStyle.Maximized;

                Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Activation with a selection removes the selected items. Without one, it removes the
        /// focused item, passing false to RemoveItem.
        /// </summary>
        private void OnListItemActivated(object sender, EventArgs e)
        {
            int focusedIndex;
            // Activation is ignored while an item is being edited.
            if (!downloadView.IsEditing)
            {
                if (downloadView.SelectedItems.Count == 0)
                {
                    focusedIndex = downloadView.FocusedIndex;
                    // FocusedIndex is -1 when no item has focus, so nothing is removed, but the
                    // recent URL list is still updated.
                    if (focusedIndex != -1)
                        RemoveItem(downloadView.Items[focusedIndex], false);

                    updateRecentUrlList();
                }
                else
                {
                    RemoveItemsFromView(downloadView.SelectedItems);
                }
            }
        }

        private void OnClearAllClick(object sender, EventArgs e)
        {
            // A null list tells RemoveItemsFromView to act on every item, as the Clear All name
            // implies.
            RemoveItemsFromView(null);
        }

        private void OnPauseClick(object sender, EventArgs e)
        {
            // With no selection, every item is paused via a null list, and progress is then paused
            // once the view is idle.
            if (downloadView.SelectedItems.Count == 0)
            {
                PauseItems(null);
                PauseProgressWhenIdle();
            }
            else
            {
                PauseSelected(sender, e);
            }
        }

        private void OnResumeClick(object sender, EventArgs e)
        {
            // Mirrors the pause logic: a null list resumes all items, otherwise only the
            // selection.
            if (downloadView.SelectedItems.Count == 0)
            {
                ResumeItems(null);
                return;
            }

            ResumeSelected(sender, e);
        }

        /// <summary>
        /// Builds the whole text in memory before opening the file, so a cancelled dialog leaves no
        /// file behind. Any exception is swallowed, so the user gets no error message.
        /// </summary>
        private void ExportUrlListToFile(object sender, EventArgs e)
        {
            StreamWriter writer;
            int index;
            int count;
            StringBuilder builder;
            builder = null;
            try
            {
                if (exportSaveDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                count = downloadView.Items.Count;
                builder = new StringBuilder();
                // Walks from the last item to the first, so the file lists URLs in reverse view
                // order. With items A, B and C, the file holds C, B, A, each formatted by the same
                // table string.
                index = count - 1;
                while (index >= 0)
                {
                    builder.AppendFormat(StringTable.StringTable.Get(13600), downloadView.Items[index].Url);
                    index--;
                }

                writer = new StreamWriter(exportSaveDialog.FileName);
                writer.Write(builder.ToString());
                writer.Close();
            }
            catch (Exception)
            {
            }
        }

        private void OnImportListClick(object sender, EventArgs e)
        {
            // The imported file is handed to StartDownload like any other input, with both flags
            // false.
            if (importOpenDialog.ShowDialog(this) == DialogResult.OK)
                StartDownload(importOpenDialog.FileName, false, false);
        }

        private void OnToggleVisibleClick(object sender, EventArgs e)
        {
            RefreshListView(true);
        }

        private void OnRefreshListClick(object sender, EventArgs e)
        {
            SaveAndRefreshList();
        }

        private void OnAddItemClick(object sender, EventArgs e)
        {
            DliItem item;
            // Captures the first list item before the prompt. Its URL is kept for the timer even
            // though the item is removed from the view just below.
            item = downloadView.Items[0];
            if (!PromptForUpdate())
            {
                return;
            }

            // The timer carries the URL in its Tag, so whatever handles its tick can use it after
            // the item has left the view.
            addTimer.Tag = item.Url;
            addTimer.Start();
            var items = new List<DliItem>();
            items.Add(item);
            RemoveItemsFromView(items);
            ShowWaitForm();
        }

        /// <summary>
        /// Queues failed items for download again in ReDownloadOnlyFailed mode. When only is given,
        /// every other item is skipped. The flag parameter is not read here.
        /// </summary>
        private void RetryFailedDownloads(bool flag = false, DliItem only = null)
        {
            VideoDownloadHelper.Mode mode;
            mode = VideoDownloadHelper.Mode.ReDownloadOnlyFailed;

            foreach (DliItem item in downloadView.Items)
            {
                if (only != null && item != only)
                    continue;
                DliItemInfo info = item.UserData as DliItemInfo;
                // For a multi-item, each failed sub-item queues a task for the parent item. A
                // failure with SignatureNotFound is never retried.
                if (item.IsMultiItem)
                {
                    if (info != null && info.SubItems != null && info.SubItems.Count > 0)
                    {
                        foreach (DliItem subItem in info.SubItems)
                        {
                            if (subItem.State != DliItem.ItemState.Failed)
                                continue;

                            if ((subItem.UserData as DliItemInfo).LastError == VssErrCodes.SignatureNotFound)
                            {
                                continue;
                            }

                            GetDownloadHelper().AddTask(item, mode, -1);
                        }
                    }
                }
                else if (item.State == DliItem.ItemState.Failed && info.LastError != VssErrCodes.SignatureNotFound)
                {
                    GetDownloadHelper().AddTask(item, mode, -1);
                }
            }
        }

        private void OnRetryFailedClick(object sender, EventArgs e)
        {
            RetryFailedDownloads();
        }

        private void OnMainFormLoad(object sender, EventArgs e)
        {
            bool dontShowIt;

            ReadProxySettingsFromRegistry();
            // The update check runs on its own thread so the form load is not blocked. It receives
            // true as its argument.
            workerThread = new Thread(new ParameterizedThreadStart(CheckForUpdates));
            workerThread.Start(true);
            refreshTimer.Start();
            BrowserHelper.SetLogger(DvsMain.Log);

            dontShowIt = GetProvider().getBool(PreferenceKeys.DontShow3rdPartyWarning.ToString());

            // The warning shows only for the classic program ID, when the user has not suppressed
            // it and a third-party process is running.
            if (legacyDvsProgId == Programs.ID.FreeYTVDownloaderClassic &&
                !dontShowIt &&
                ProcUtils.Is3rdPartyRunning())
            {
                // The splash screen is closed and the window restored first, so the message box is
                // visible.
                CloseSplash();
                RestoreIfMinimized();
                var mb = new CheckedMessageBox(this);
                mb.Show(GetThirdPartyWarningCaption(),
                        GetThirdPartyWarningText().Replace(StringTable.StringTable.Get(13614),
                                                      StringTable.StringTable.Get(13622)),
                        GetDontShowAgainText(), ref dontShowIt,
                        CheckedMessageBox.BtnsMode.SingleBtn);
                // The checkbox value is stored back, so ticking it hides the warning on later
                // starts.
                GetProvider().@set(PreferenceKeys.DontShow3rdPartyWarning.ToString(), dontShowIt);
            }

            int rezW = 0;
            // Starts from the current height, so a size string that fails to parse leaves the
            // window as it is.
            int rezH = Height;
            try
            {
                FormattingFunctions.ParseSizeString(GetProvider().getString(Defs.PN.FormSize.ToString()),
                                                    ref rezW, ref rezH);

                // The form is moved only when the height changes, and is then centred vertically.
                // For a work area of 1040 and a saved height of 600, Top becomes (1040 - 600) / 2
                // = 220.
                if (rezH != Height)
                {
                    Height = rezH;
                    Location = new Point(Left,
                                         (Screen.FromControl(this).WorkingArea.Height - rezH) / 2);
                }

                ((IPropsSaveToHelper)GetProvider()).addStorableValue(PreferenceKeys.HistoryFormLocation.ToString(),
                    string.Format(StringTable.StringTable.Get(13628), Left + 50, Top + 120));
            }
            catch
            {
            }

            // Shows or hides the popular menu from a stored preference.
            popularMenu.Visible = GetProvider().getBool(PreferenceKeys.ShowPopularMenu.ToString());
        }

        private void OnHelpButtonClicked(object sender, HelpEventArgs e)
        {
            OpenHelpPage(sender, e);
        }

        private void UpdateProgramLinks()
        {
            bool isDailyMotion;
            bool isDefault;
            // Each flag compares the same program ID with a different value, so at most one of
            // them is true.
            isDailyMotion = Programs.GetProgramID(Id) ==
                            Programs.ID.FreeDailymotionDownload;
            bool isNicoVideo = Programs.GetProgramID(Id) ==
                               Programs.ID.FreeNicoVideoDownload;

            bool isCoub = Programs.GetProgramID(Id) ==
                               Programs.ID.FreeCoubDownload;

            bool isInstagram = Programs.GetProgramID(Id) ==
                               Programs.ID.FreeInstagramDownload;

            isDefault = !isDailyMotion && !isNicoVideo && !isInstagram && !isCoub;

            // The label text comes from the first matching program, with defaultLabelText when
            // none match.
            statusLabel.Text = AppendEditionText(GetEmptyListHint(),
                                                   isDailyMotion ? dailymotionLabelText :
                                                   isNicoVideo ? nicoVideoLabelText :
                                                   isInstagram ? instagramLabelText :
                                                   isCoub ? coubLabelText : defaultLabelText);

            if (isNicoVideo)
                HelpLinkLabel.Text = StringTable.StringTable.Get(13646);

            // The help link shows only for the Dailymotion and NicoVideo IDs. The footer link and
            // the download button show only for the default case, and the button also requires
            // m_bActivated to be false.
            HelpLinkLabel.Visible = !isDefault && !isInstagram && !isCoub;
            FooterLinkLabel.Visible = isDefault;
            downloadButton.Visible = isDefault && !m_bActivated;

            // The panel is widened to the help link's right edge plus 20 pixels, only when that
            // link is visible.
            if (!isDefault && !isCoub)
                linksPanel.Width = HelpLinkLabel.Size.Width + HelpLinkLabel.Location.X + 20;

            // For Instagram, the label text is changed further only when the current culture
            // matches a table string.
            if (isInstagram &&
                string.Equals(locMgr.CurrentCulture,
                              StringTable.StringTable.Get(13680)))
            {
                statusLabel.Text = statusLabel.Text.Replace(StringTable.StringTable.Get(13694),
                                                            StringTable.StringTable.Get(13704));
            }
        }
    }
}
