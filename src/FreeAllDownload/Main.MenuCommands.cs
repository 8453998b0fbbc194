/*
 * Menu and timer handlers for the main download window. Link entries hand a string-table value to
 * ProcessUrls. The quality submenu is built from the preset list, and the position of each entry
 * is the index stored under DesiredVideoQuality, so the build order and the stored number must
 * agree. Other handlers export queued URLs to a file, gather completed downloads for a tag scan on
 * a worker thread, edit the popular-format list, launch helper tools, and set how often history is
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Each of these eleven handlers passes one string-table entry to ProcessUrls with every
        /// flag false; only the table key differs between them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage01(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(24664), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage02(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(24754), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage03(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(24848), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage04(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(24952), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage05(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(25098), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage06(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(25146), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage07(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(25206), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage08(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(25268), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage09(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(25326), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage10(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(25388), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLinkPage11(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(25450), false, false, false, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExportList()
        {
            // If the dialog is cancelled, nothing is built or written.
            StringBuilder sb = null;
            if (exportSaveDialog.ShowDialog(this) == DialogResult.OK)
            {
                sb = new StringBuilder();
                // Pending URLs are written first and restored items after them, each through its
                // own format string from the table, so the export keeps that grouping.
                foreach (string name in downloadQueue.GetPendingUrls())
                {
                    sb.AppendFormat(StringTable.StringTable.Lookup(25538), name);
                }
                foreach (DliItem item in downloadQueue.RestoredItems)
                {
                    sb.AppendFormat(StringTable.StringTable.Lookup(25552), item.Url);
                }
                // The writer is opened on the chosen path, so an existing file there is replaced
                // rather than appended to.
                StreamWriter sw = new StreamWriter(this.exportSaveDialog.FileName);
                sw.Write(sb.ToString());
                sw.Close();
                sb.Length = 0;
                sb.Capacity = 0;
                sb = null; //cleanup
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMenuState(object sender, EventArgs e)
        {
            // Hidden items stay disabled; Repeat needs at least one selected row.
            menuRepeat.Enabled = this.menuRepeat.Visible
                && this.downloadView.SelectedItems.Count > 0;
            // The status item needs restored items to act on and is enabled only while
            // IsWorkerCancelled reports true for the queue.
            this.downloadStatusMenuItem.Enabled = this.downloadStatusMenuItem.Visible
                && this.downloadQueue.RestoredItems.Count > 0 && IsWorkerCancelled(this.downloadQueue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPresetChosen(object sender, EventArgs e)
        {
            // The clicked item's Tag is read as a string, so preset items here carry their
            // identifier as text.
            string target = (sender as ToolStripMenuItem).Tag as string;
            this.UpdateMenuChecks(target);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToolStripMenuItem CreateQualityMenu()
        {
            this.audioMenuItem = new ToolStripMenuItem((string)GetSetDefaultFormatText());
            this.audioMenuItem.DropDownItemClicked +=
                new ToolStripItemClickedEventHandler(this.OnQualityItemClicked);
            this.audioMenuItem.DropDownOpening += new EventHandler(this.OnQualityMenuOpening);
            // Display names come from a resource set in the CommonData assembly, keyed by preset
            // name.
            var resources = new ResourceManager(StringTable.StringTable.Lookup(25566),
                                                typeof(CommonData).Assembly);
            foreach (Preset preset in this.presets.Presets)
            {
                ToolStripItem qualityToolStripItem;
                // When no localized text exists, the raw preset name is shown instead, so every
                // preset still gets an entry.
                string buttonText = resources.GetString(preset.Name);
                qualityToolStripItem =
                    this.audioMenuItem.DropDownItems.Add(
                        String.IsNullOrEmpty(buttonText) ? preset.Name : buttonText);
                // The Tag keeps the Preset itself; OnQualityMenuOpening reads VideoHeight from it.
                qualityToolStripItem.Tag = preset;
            }
            return this.audioMenuItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToolStripMenuItem CreateSubtitleMenu()
        {
            this.subtitleMenuItem = new ToolStripMenuItem((string)GetShowAllFormatsText());
            // Clicking this item re-runs detection on the selected downloads; it has no dropdown.
            this.subtitleMenuItem.Click += new EventHandler(this.ReDetectSelectedItems);
            return this.subtitleMenuItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQualityMenuOpening(object sender, EventArgs e)
        {
            // All checks are cleared first so at most one entry ends up checked below.
            foreach (ToolStripItem item in this.audioMenuItem.DropDownItems)
            {
                (item as ToolStripMenuItem).Checked = false;
                // An entry is disabled only when all three hold: the program is
                // FreeYTVDownloaderClassic, the preset's VideoHeight is 0, and the preset combo
                // box has an entry past the first selected. For example, with index 2 selected in
                // the classic program, height-0 presets are greyed out.
                item.Enabled = Programs.GetProgramID(Id) != Programs.ID.FreeYTVDownloaderClassic
                    || (item.Tag as Preset).VideoHeight != 0
                    || !(this.presetComboBox.SelectedIndex > 0);
            }

            // The stored value is a position in the dropdown, not a preset name.
            int quality = this.GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            // An out-of-range stored index leaves every entry unchecked instead of throwing.
            if (this.audioMenuItem.DropDownItems.Count > quality)
            {
                (this.audioMenuItem.DropDownItems[quality] as ToolStripMenuItem).Checked = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnQualityItemClicked(Object sender, ToolStripItemClickedEventArgs e)
        {
            // Clicking the entry that is already checked changes nothing and skips the reapply.
            if ((e.ClickedItem as ToolStripMenuItem).Checked)
            {
                return;
            }
            // The setting is saved before ApplyDesiredQuality and UpdateFormatsList run, so both
            // read the new index.
            this.GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), this.audioMenuItem.DropDownItems.IndexOf(e.ClickedItem));
            this.ApplyDesiredQuality();
            this.UpdateFormatsList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenHelpUrl(object sender, EventArgs e)
        {
            string url = StringTable.StringTable.Lookup(25636);
            // A nonzero result from OpenUrlInBrowser is treated as failure; the URL is only
            // logged, and the user sees no message.
            if (NetUtils.OpenUrlInBrowser(url) != 0)
            {
                Log.Error(StringTable.StringTable.Lookup(25712) + url + StringTable.StringTable.Lookup(25754));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLogReportClick(object sender, EventArgs e)
        {
            Functions.RunLogReport();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSystemReportClick(object sender, EventArgs e)
        {
            // The window is closed and exit is requested before the report tool is launched.
            this.Close();
            Application.Exit();
            Functions.LaunchTool(Programs.ToolID.DVSSysReport, StringTable.StringTable.Lookup(25782), false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGetTagsClick(object sender, EventArgs e)
        {
            IList<DliItem> selectedItems = new List<DliItem>();
            // A multi-item with sub-items contributes its completed sub-items instead of itself;
            // any other item is added only if it is completed.
            foreach (DliItem item in this.downloadView.Items)
            {
                if (item.IsMultiItem && item.UserData != null && (item.UserData as DliItemInfo).SubItems.Count > 0)
                {
                    foreach (DliItem subItem in (item.UserData as DliItemInfo).SubItems)
                    {
                        if (subItem.State == DliItem.ItemState.Completed)
                            selectedItems.Add(subItem);
                    }
                }
                else if (item.State == DliItem.ItemState.Completed)
                {
                    selectedItems.Add(item);
                }
            }
            // With no completed items, no form or thread is created.
            if (selectedItems.Count > 0)
            {
                this.gettingTagsForm = new GettingTagsForm(this);
                this.gettingTagsForm.IsAutoClosing = true;
                ParameterizedThreadStart ts =
                    new ParameterizedThreadStart(this.ScanDownloadedItems);
                Thread thread = new Thread(ts);
                // The scan runs on its own thread with the collected list, while the modal form
                // below blocks the window; its caption uses the first item's title.
                thread.Start(selectedItems);
                this.gettingTagsForm.ShowModal(selectedItems[0].Title);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConfigurePopularListClick(object sender, EventArgs e)
        {
            // The current list seeds the dialog, and the dialog's result replaces it in the menu
            // and in the queue.
            IList<MediaFormatHelper.PopularListItem> popularList = this.GetPopularItems();
            this.popularListForm = new ConfigurePopularListForm(this);
            // Resetting to defaults inside the dialog calls RefreshPopularList while the dialog is
            // still open.
            this.popularListForm.ResetToDefaultClick +=
                new VoidDelegate(this.RefreshPopularList);
            popularList = this.popularListForm.ShowModal(popularList);
            this.BuildPopularMenu(popularList);
            // The result is cast to List, so ShowModal has to return a List instance.
            this.downloadQueue.PopularItems = (List<MediaFormatHelper.PopularListItem>)popularList;
            ReleaseWorker(this.downloadQueue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfigureHistoryTimer()
        {
            // A missing setting falls back to index 1.
            int historyTime = GetProvider().get<int>(PreferenceKeys.ClearHistoryIndex.ToString(), 1);
            // Intervals are in milliseconds: index 0 gives one day (86,400,000), index 1 gives
            // seven days (604,800,000), and any other value gives twenty days (1,728,000,000).
            historyTimer.Interval
                = (historyTime == 0) ? 86400000 : ((historyTime == 1) ? 604800000 : 1728000000);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHistoryTimerTick(object sender, EventArgs e)
        {
            // Each tick clears history; the interval comes from ConfigureHistoryTimer.
            ClearHistory();
        }
    }
}
