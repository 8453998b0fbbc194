/*
 * Handles the main window's menu commands: refreshing which items are enabled, visible or checked,
 * pausing and resuming selected downloads, opening the history and troubleshooter dialogs, and
 * opening web pages. Most page commands look up an address in the string table and pass it to
 * ProcessUrls. The company and product commands instead build an address for the current UI
 * culture and open it in the browser themselves. The state read here (the activation flag, the
 * download view's selection and the download queue) is shared with the rest of the partial Main
 * class.
 */
using System;
using System.Collections.Generic;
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
        #region Private methods

        /// <summary>
        /// Once activated, the activate item becomes checked and disabled and the tools menu is
        /// hidden. The debug item only needs at least one row in the view, selected or not.
        /// </summary>
        private void UpdateMenuState2(object sender, EventArgs e)
        {
            activateMenuItem.Enabled = !m_bActivated;
            activateMenuItem.Checked = m_bActivated;
            toolsMenuItem.Visible = !m_bActivated;
            debugMenuItem.Enabled = downloadView.Items.Count > 0;
        }

        /// <summary>
        /// Pauses the selected rows one at a time through PauseItems. With an empty selection the
        /// loop does nothing.
        /// </summary>
        private void PauseSelected(object sender, EventArgs e)
        {
            foreach (DliItem item in downloadView.SelectedItems)
            {
                PauseItems(item);
            }
        }

        private void ResumeSelected(object sender, EventArgs e)
        {
            // Each selected item is handed to ResumeItems on its own, not as a batch.
            foreach (DliItem item in downloadView.SelectedItems)
            {
                ResumeItems(item);
            }
        }

        /// <summary>
        /// Returns true as soon as one selected item is Completed. Returns false for an empty
        /// selection or when no selected item is Completed.
        /// </summary>
        private bool HasCompletedSelection()
        {
            foreach (DliItem item in downloadView.SelectedItems)
            {
                if (item.State == DliItem.ItemState.Completed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// UpdateCommandState runs first, then each item is set from the current state. Feedback
        /// needs a selection, playlist is enabled while the queue worker is busy, and check-update
        /// is enabled only when the worker is cancelled.
        /// </summary>
        private void UpdateToolStripItems(object sender, EventArgs e)
        {
            UpdateCommandState();
            clearMenuItem.Enabled = CanClearItems();
            feedbackMenuItem.Enabled = downloadView.SelectedItems.Count > 0;
            playlistMenuItem.Enabled = IsWorkerBusy(downloadQueue);
            checkUpdateMenuItem.Enabled = IsWorkerCancelled(downloadQueue);
        }

        /// <summary>
        /// Every drop-down close, whatever its reason, sends the Activated parent event to the
        /// download view. The close itself is never cancelled.
        /// </summary>
        private void OnDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
        }

        private void ShowHistoryDialog(object sender, EventArgs e)
        {
            // The queue item is paused before the list is built. The dialog gets the active items
            // first and then the items the queue restored, each in enumeration order, with no
            // duplicates removed between the two groups.
            PauseQueueItem(downloadQueue);
            IList<DliItem> items = new List<DliItem>();
            foreach (DliItem item in activeItems)
            {
                items.Add(item);
            }
            foreach (DliItem item in downloadQueue.RestoredItems)
            {
                items.Add(item);
            }
            // The closing handler is attached before ShowHistory is called, so it is already in
            // place when the form closes.
            GetHistoryForm().FormClosing += new FormClosingEventHandler(OnHistoryFormClosing);
            GetHistoryForm().ShowHistory(items, GetProvider());
        }

        private void OpenMainPage(object sender, EventArgs e)
        {
            // These three commands pass true as the fourth ProcessUrls argument. The standard menu
            // commands below pass false for all five flags, and that is the only difference in how
            // the two groups call it.
            ProcessUrls(StringTable.StringTable.Lookup(22090), false, false, true, false, false);
        }

        private void OpenWeeklyTopPage(object sender, EventArgs e)
        {
            // The address is a looked-up prefix followed by the date string for the WeeklyTop
            // list. OpenBillboardPage does the same with the Billboard20 list type.
            ProcessUrls(string.Concat(StringTable.StringTable.Lookup(22176), YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.WeeklyTop)), false, false, true, false, false);
        }

        private void OpenBillboardPage(object sender, EventArgs e)
        {
            ProcessUrls(string.Concat(StringTable.StringTable.Lookup(22264), YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.Billboard20)), false, false, true, false, false);
        }

        private void RunTroubleshooter(object sender, EventArgs e)
        {
            // The troubleshooter gets the provider and the shared log. ApplyProxySettings is
            // registered as its proxy-changed handler before the troubleshooter is shown modally
            // over this form.
            AlnoZa.Troubleshooter.Troubleshooter troubleshooter = new AlnoZa.Troubleshooter.Troubleshooter(GetProvider(), DvsMain.Log);
            AddProxyChangedHandler(troubleshooter, new VoidDelegate(ApplyProxySettings));
            ShowTroubleshooterModal(troubleshooter, this);
        }

        private void ApplyProxySettings()
        {
            // Writes the proxy settings to the registry, then applies them through
            // UpdateProxySettings. This is the handler registered with the troubleshooter.
            WriteProxySettingsToRegistry();
            UpdateProxySettings();
        }

        private void OpenCompanyWebsite(object sender, EventArgs e)
        {
            // CurrentUICulture.Name gives a name such as "en-US". If it equals one of three names
            // from the string table, it is replaced by a single substitute before formatting; any
            // other name is passed through unchanged.
            string cultureName = Thread.CurrentThread.CurrentUICulture.Name;
            if (cultureName != null
                && (cultureName == StringTable.StringTable.Lookup(22346)
                    || cultureName == StringTable.StringTable.Lookup(22360)
                    || cultureName == StringTable.StringTable.Lookup(22374)))
            {
                cultureName = StringTable.StringTable.Lookup(22388);
            }
            string url = LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.CompanyWwwRootUrlLangTemplate, cultureName, false, 0);
            // When the formatted URL does not already end with one looked-up string, another
            // looked-up string is appended before the page part is added.
            if (!url.EndsWith(StringTable.StringTable.Lookup(22402)))
            {
                url = string.Concat(url, StringTable.StringTable.Lookup(22408));
            }
            string address = string.Concat(url, StringTable.StringTable.Lookup(22414));
            // A nonzero return from OpenUrlInBrowser is treated as failure and logged with the
            // attempted address. Nothing else reports the failure here.
            if (NetUtils.OpenUrlInBrowser(address) != 0)
            {
                DvsMain.Log.Error(string.Concat(StringTable.StringTable.Lookup(22432), address, StringTable.StringTable.Lookup(22474)));
            }
        }

        /// <summary>
        /// Builds and opens its address the same way as OpenCompanyWebsite, but uses its own
        /// string-table keys for the culture mapping, the ending check, the page part and the log
        /// text.
        /// </summary>
        private void OpenProductPage(object sender, EventArgs e)
        {
            string cultureName = Thread.CurrentThread.CurrentUICulture.Name;
            if (cultureName != null
                && (cultureName == StringTable.StringTable.Lookup(22502)
                    || cultureName == StringTable.StringTable.Lookup(22516)
                    || cultureName == StringTable.StringTable.Lookup(22530)))
            {
                cultureName = StringTable.StringTable.Lookup(22544);
            }
            string url = LocaleUtils.FormatBrareniaStringWithCultureName(BrareniaUrls.CompanyWwwRootUrlLangTemplate, cultureName, false, 0);
            if (!url.EndsWith(StringTable.StringTable.Lookup(22558)))
            {
                url = string.Concat(url, StringTable.StringTable.Lookup(22564));
            }
            string address = string.Concat(url, StringTable.StringTable.Lookup(22570));
            if (NetUtils.OpenUrlInBrowser(address) != 0)
            {
                DvsMain.Log.Error(string.Concat(StringTable.StringTable.Lookup(22646), address, StringTable.StringTable.Lookup(22688)));
            }
        }

        private void EditSelectedTitle(object sender, EventArgs e)
        {
            // Only the first selected item is edited; with no selection nothing is.
            if (downloadView.SelectedItems.Count == 0) return;
            downloadView.SelectedItems[0].EditTitle();
        }

        #region Standard menu commands

        /// <summary>
        /// Each standard command resolves one string-table entry and calls ProcessUrls with all
        /// five flags false. No exception from ProcessUrls is caught in these handlers.
        /// </summary>
        private void OpenHelpPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(22716), false, false, false, false, false);
        }

        private void OpenWeeklyTopPageInBrowser(object sender, EventArgs e)
        {
            // Builds the address the same way as OpenWeeklyTopPage but from its own prefix key,
            // and passes false as the fourth flag.
            ProcessUrls(string.Concat(StringTable.StringTable.Lookup(22802), YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.WeeklyTop)), false, false, false, false, false);
        }

        private void OpenBillboardPageInBrowser(object sender, EventArgs e)
        {
            // Billboard20 counterpart of the previous handler: the date string is appended to its
            // own prefix key, and all flags are false.
            ProcessUrls(string.Concat(StringTable.StringTable.Lookup(22890), YouTubeHelper.GetYouTubeTopListsDateString(YouTubeHelper.YoutubeTopListType.Billboard20)), false, false, false, false, false);
        }

        private void OpenSupportPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(22972), false, false, false, false, false);
        }

        private void OpenFaqPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(23034), false, false, false, false, false);
        }

        private void OpenTutorialPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(23140), false, false, false, false, false);
        }

        private void OpenForumPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(23234), false, false, false, false, false);
        }

        private void OpenFeedbackPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(23316), false, false, false, false, false);
        }

        private void OpenPrivacyPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(23412), false, false, false, false, false);
        }

        private void OpenTermsPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(23518), false, false, false, false, false);
        }

        private void OpenInfoPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(23612), false, false, false, false, false);
        }

        private void OpenSettingsPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(23708), false, false, false, false, false);
        }

        private void OpenUpdatesPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(23816), false, false, false, false, false);
        }

        private void OpenAboutPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(23914), false, false, false, false, false);
        }

        private void OpenContactPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(24008), false, false, false, false, false);
        }

        private void OpenNewsPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(24106), false, false, false, false, false);
        }

        private void OpenSupportForumPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(24194), false, false, false, false, false);
        }

        private void OpenResourcesPage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(24292), false, false, false, false, false);
        }

        private void OpenDonatePage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(24400), false, false, false, false, false);
        }

        private void OpenLicensePage(object sender, EventArgs e)
        {
            ProcessUrls(StringTable.StringTable.Lookup(24490), false, false, false, false, false);
        }

        private void OpenLinksPage(object sender, EventArgs e)
        {
            // Like every handler in this region, it depends on the string table holding an entry
            // for its key.
            ProcessUrls(StringTable.StringTable.Lookup(24572), false, false, false, false, false);
        }

        #endregion

        #endregion
    }
}
