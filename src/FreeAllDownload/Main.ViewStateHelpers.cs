/*
 * Small helpers of the main form that keep its controls, status bar, saved list and texts in step
 * with the download items. Most of them walk downloadView.Items and read each DliItem.State, using
 * DownloadHelpers.IsItemInProgress to tell running items from the rest. They write the result into
 * buttons, labels, menus or the stored list. The two nested classes carry data from the update
 * check into callbacks that CheckForUpdates runs on the UI thread through Invoke. Many helpers
 * only wrap a preference read, a lazily created object or a translated text, so that dialogs and
 * menus can ask for these by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using VideoDownloader;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        private IntPtr nextClipboardViewer;
        private int ConversionSlots;

        /// <summary>
        /// Translated on every read rather than cached.
        /// </summary>
        private string DefaultPresetName
        {
            get { return tr("Default"); }
        }

        /// <summary>
        /// A version check of the update info: a changed value is announced unless silent.
        /// </summary>
        private class UpdateState
        {
            public Main owner;
            public bool silent;

            /// <summary>
            /// Runs through Invoke from CheckForUpdates, so ShowAppliedMessage runs on the UI
            /// thread with the owner and flag set there.
            /// </summary>
            public void OnVersionChanged()
            {
                ShowAppliedMessage(owner, silent);
            }
        }

        /// <summary>
        /// The result of replacing the shared component with a downloaded newer one; the program
        /// then exits (ShowExitPrompt).
        /// </summary>
        private class UpdateWorker
        {
            public UpdateState state;
            /// <summary>
            /// The return code of MoveFileSafely. CheckForUpdates invokes OnSharedUpdated only when
            /// it is not 0.
            /// </summary>
            public int retCode;

            public void OnSharedUpdated()
            {
                ShowExitPrompt(state.owner, retCode);
            }
        }

        private void RefreshItemList()
        {
            downloadView.Refresh(true);
        }

        private void UpdateControls()
        {
            UpdateMenuState();
            UpdateCommandState();
        }

        private bool HasItemsInProgress()
        {
            // Returns at the first running item; an empty list gives false.
            foreach (DliItem item in downloadView.Items)
            {
                if (DownloadHelpers.IsItemInProgress(item))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// An item that no longer waits for its turn leaves the queue of waiting items.
        /// </summary>
        private void InsertQueuedItem(DliItem item)
        {
            // An item that is still in progress stays in queuedItems.
            if (!DownloadHelpers.IsItemInProgress(item))
                queuedItems.Remove(item);
        }

        private void UpdateStatusBar()
        {
            // Only the Completed and Failed states are counted, while the total covers every item.
            // For 5 items with 2 completed and 1 failed, the text reads "Items: 5  Completed: 2
            // Failed: 1".
            int completed = 0, failed = 0;
            foreach (DliItem item in downloadView.Items)
            {
                if (item.State == DliItem.ItemState.Completed)
                    completed++;
                else if (item.State == DliItem.ItemState.Failed)
                    failed++;
            }
            statusLabel4.Text = string.Format("{0}: {1}  {2}: {3}  {4}: {5}", tr("Items"), downloadView.Items.Count, tr("Completed"), completed, tr("Failed"), failed);
        }

        /// <summary>
        /// Brings the list, its saved copy and the commands up to date after a change.
        /// </summary>
        private void SaveAndRefreshList()
        {
            // Saving comes first, so the redrawn view and the button states match the list just
            // stored.
            fullSaveList();
            RefreshItemList();
            UpdateCommandState();
        }

        private void fullSaveList()
        {
            downloadQueue.SaveItems(false);
        }

        /// <summary>
        /// Reads the stored preference. GetConversionNeeded instead looks at the current preset,
        /// and CanStartConversion also needs GetConverter to return a converter.
        /// </summary>
        private bool IsConversionRequired()
        {
            return GetProvider().getBool(PreferenceKeys.ConversionNeeded.ToString());
        }

        /// <summary>
        /// Conversion is needed when the chosen preset is a conversion preset rather than one of
        /// the plain download formats.
        /// </summary>
        private bool GetConversionNeeded()
        {
            return SelectedPreset() != null;
        }

        private bool CanStartConversion()
        {
            return IsConversionRequired() && GetConverter() != null;
        }

        private void InitializeControls()
        {
            UpdateCommandState();
            UpdateStatusBar();
        }

        private void InitializeState()
        {
            // hasPendingItems is set from the current items before the menus are updated from it.
            hasPendingItems = HasItemsInProgress();
            UpdateMenuState();
        }

        private AVGDialogForm CreateAvgDialog()
        {
            // The form is reused until it has been disposed; after that, a new one replaces it in
            // aboutDialog.
            if (aboutDialog == null || aboutDialog.IsDisposed)
                aboutDialog = new AVGDialogForm(this);
            return aboutDialog;
        }

        private Form GetActivationForm()
        {
            return GetOptionsForm();
        }

        private void StopQueue(YouTubeDownloadQueue.DownloadListStore queue)
        {
            // Only the state changes: running items become Paused and the others keep their state.
            // Saving is done by SaveQueue.
            foreach (DliItem item in downloadView.Items)
            {
                if (DownloadHelpers.IsItemInProgress(item))
                    item.State = DliItem.ItemState.Paused;
            }
        }

        private void SaveQueue(YouTubeDownloadQueue.DownloadListStore queue)
        {
            // Both the item list and the popular items are written.
            queue.SaveItems(false);
            queue.SavePopularItems();
        }

        private void ReleaseResources()
        {
            // The banner is disposed only if it exists and is not already disposed.
            if (webBanner != null && !webBanner.IsDisposed)
                webBanner.Dispose();
            if (trayIcon != null)
                trayIcon.Visible = false;
        }

        private void PrepareOutputFolder(string folder)
        {
            // Empty names are skipped. Directory.CreateDirectory also creates any missing parent
            // folders.
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);
        }

        private void UpdateCommandState()
        {
            bool hasItems = downloadView.Items.Count > 0;
            // The links panel shows only while the list is empty. Download needs at least one
            // item; remove, delete and open folder need a selection.
            linksPanel.Visible = !hasItems;
            bool hasSelection = downloadView.SelectedItems.Count > 0;
            downloadButton.Enabled = hasItems;
            RemoveIconButton.Enabled = hasSelection;
            menuDelete.Enabled = hasSelection;
            menuOpenFolder.Enabled = hasSelection;
        }

        private bool CanClearItems()
        {
            return downloadView.Items.Count > 0;
        }

        /// <summary>
        /// "Show all formats": the selected items are detected again with every stream.
        /// </summary>
        private void ReDetectSelectedItems(object sender, EventArgs e)
        {
            foreach (DliItem item in downloadView.SelectedItems)
            {
                // Multi-item entries and running items are skipped. The others are set to Opening
                // before being queued with ReDetect, so the view shows them as busy at once.
                if (item.IsMultiItem || DownloadHelpers.IsItemInProgress(item))
                    continue;
                item.State = DliItem.ItemState.Opening;
                GetDetectHelper().AddTask(item, VideoDownloadHelper.Mode.ReDetect, 0);
            }
            downloadView.Refresh(true);
        }

        /// <summary>
        /// The stored quality changed: every detected item picks its stream again.
        /// </summary>
        private void UpdateFormatsList()
        {
            // The quality index is read once. PreferMP4 is read for each Ready item, and items in
            // other states are left alone.
            int quality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            foreach (DliItem item in downloadView.Items)
            {
                if (item.State == DliItem.ItemState.Ready)
                    DownloadHelpers.SelectStreamFormat(presets.Presets, quality, item, GetProvider().getBool(PreferenceKeys.PreferMP4.ToString()));
            }
            downloadView.Refresh(true);
        }

        private object GetBannerUrl()
        {
            // Each of the three banner getters returns a random link from a different AdsHelper
            // list.
            return AdsHelper.getRandomBannerLink();
        }

        private object GetAlternateBannerUrl()
        {
            return AdsHelper.getRandomLinkFromWhiteList();
        }

        private object GetFallbackBannerUrl()
        {
            return AdsHelper.getRandomDvsLink();
        }

        private void ResumeListRefresh(object sender, EventArgs e)
        {
            // Turns automatic redraw on item count changes back on, then redraws at once.
            downloadView.RefreshUpdateOnItemCountChanged = true;
            downloadView.Refresh(true);
        }

        /// <summary>
        /// Shows the header with the installer's progress while the new version downloads.
        /// </summary>
        private void RefreshLayout(bool showProgress)
        {
            // One flag drives all three controls, so they always show and hide together.
            headerPanel.Visible = showProgress;
            progressBar.Visible = showProgress;
            statusLabel3.Visible = showProgress;
        }

        /// <summary>
        /// The main action button: starts the downloads, or stops them while some run.
        /// </summary>
        private void OnAnimationTimerTick(object sender, EventArgs e)
        {
            // OnActionClick forwards here, so the button and the timer decide by the same
            // in-progress check.
            if (HasItemsInProgress())
                CollectActiveItems();
            else
                StartDownloads(null);
        }

        private void updateRecentUrlList()
        {
            // Runs after ProcessDownloadList removes an item: the shorter list is saved and the
            // counts are redrawn.
            fullSaveList();
            UpdateStatusBar();
        }

        private void ResetProgress()
        {
            // Clears the per-key progress and the completed count together, then redraws the
            // counts from the items.
            progressByKey.Clear();
            completedCount = 0;
            UpdateStatusBar();
        }

        private void PlayFinishSound(Functions.FinishSound sound)
        {
            // A sound plays only when sounds are enabled in the preferences.
            if (GetProvider().getBool(Defs.PN.EnableSounds.ToString()))
                Functions.PlayFinishSound(sound);
        }

        /// <summary>
        /// The site asks for a check the program can't pass by itself: the item is marked failed
        /// with the reason, so the user can open it in the browser.
        /// </summary>
        private void fillInfoCaptchaNeeded(DliItem item, uint error, string message)
        {
            // The error status is set before the state, and the redraw then shows both.
            DownloadHelpers.SetItemErrorStatus(item, error, message);
            item.State = DliItem.ItemState.Failed;
            downloadView.Refresh(true);
        }

        private void setProxyForAll()
        {
            // Proxy settings are applied first. GetDetectHelper and GetDownloadHelper are then
            // called, and their results are not used.
            UpdateProxySettings();
            GetDetectHelper();
            GetDownloadHelper();
        }

        private string GetUnknownErrorText()
        {
            return AlnoZa.YouTubeResources.Strings.DownloadingError;
        }

        private IMediaTagsWriter GetTagWriter()
        {
            // Created on first use and kept for later calls.
            if (tagsWriter == null)
                tagsWriter = new TagAdapter.MediaTagsWriter();
            return tagsWriter;
        }

        private void ReloadPresets()
        {
            // Presets load before the combo list is filled from them.
            LoadPresets();
            LoadPresetList();
        }

        private void UpdateMenus()
        {
            UpdateMenuState();
            // The tray icon shows only while minimizing to the tray is enabled.
            trayIcon.Visible = GetProvider().getBool(PreferenceKeys.MinimizeToSystemTray.ToString());
        }

        private void UpdatePresetDescription()
        {
            Preset preset = SelectedPreset();
            // With no preset selected, the tooltip is empty.
            mainToolTip.SetToolTip(presetComboBox, preset != null ? preset.Description : "");
        }

        private void AdjustToolbar()
        {
            // Without an extender, the combo sits 8 pixels right of the add button; with one, it
            // keeps the position the extender gave it.
            if (appExtender is DummyExtender)
                presetComboBox.Left = addButton.Right + 8;
            // The download buttons follow the preset combo, which an extender moves and widens; the
            // combo gives up the room they need before the icon buttons at the row's right end.
            presetComboBox.Width = Math.Min(presetComboBox.Width, RemoveIconButton.Left - 16 - downloadButton.Width - presetComboBox.Left);
            // All three buttons share one spot 8 pixels right of the combo. A combo at 100 with
            // width 300 puts them at 408.
            downloadButton.Left = actionButton.Left = actionButton2.Left = presetComboBox.Right + 8;
        }

        private void ApplyLocalizedMenuText()
        {
            exitMenuItem.Text = tr("Exit");
            openOptionsMenuItem.Text = tr("Settings");
            historyMenuItem.Text = tr("History");
            aboutMenuItem.Text = tr("About");
        }

        private void ApplyLocalizedControlText()
        {
            addButton.Text = tr("Paste");
            downloadButton.Text = tr("Download");
            SettingsIconButton.Text = tr("Settings");
        }

        private void ApplyLocalizedColumns()
        {
            nameColumn.HeaderText = tr("Name");
            sizeColumn.HeaderText = tr("Size");
            statusColumn.HeaderText = tr("Status");
        }

        private string GetErrorMessage(uint code)
        {
            return DownloadHelpers.GetErrorMessage(code);
        }

        // Texts of the network error dialog (HandleProxyError, ShowLinkedErrorMessage).
        private string NetworkErrorTitle() { return tr("Network error"); }
        private string ConnectionErrorTitle() { return tr("Connection error"); }
        private string ErrorLabelText() { return tr("Error"); }
        private string TipsLabelText() { return tr("What you can do:"); }
        /// <summary>
        /// Unlike the other dialog texts, this name is returned untranslated.
        /// </summary>
        private string CommonBinFileName() { return "dlhpr"; }
        private string CommonBinFileHint() { return tr("is allowed by your firewall and antivirus"); }
        private string LinkPrefixText() { return tr("check that"); }
        private string LinkUrlText() { return tr("the video opens in your browser"); }
        private string ProxyHintText() { return tr("If you connect through a proxy server, check its settings."); }
        private string AdvancedOptionsPrefix() { return tr("Open"); }
        private string AdvancedOptionsLinkText() { return tr("the proxy settings"); }
        private string AdvancedOptionsSuffix() { return tr("of the program."); }
        private string SupportLinkText() { return tr("Contact support"); }
        private string SupportHintText() { return tr("if the problem stays."); }
        private string FooterText() { return tr("The download can be tried again later."); }
        /// <summary>
        /// The dialog title is the program title rather than a translated text.
        /// </summary>
        private string ErrorDialogTitle() { return GetAppTitle(); }
    }
}
