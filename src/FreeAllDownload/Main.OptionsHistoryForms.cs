using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// The update-check choices of the options dialog, in the order CheckForUpdatesIndex counts.
        /// </summary>
        public static object[] CHECK_FOR_NEW_VERSION_VALUES
        {
            get { return new object[] { CommonData.CheckForUpdatesAutomatically, CommonData.CheckForUpdatesOnceAMonth }; }
        }

        /// <summary>
        /// The history-clearing periods of the options dialog, in the order ClearHistoryIndex counts
        /// (ConfigureHistoryTimer: daily, weekly, monthly).
        /// </summary>
        public static object[] CLEAR_HISTORY_VALUES
        {
            get { return new object[] { Strings.Daily, Strings.Weekly, Strings.Monthly }; }
        }

        /// <summary>
        /// The options dialog, made once, so the tab chosen with SetNecessaryTab before
        /// ApplySettings is the one it opens on. A licence key typed in it is activated by
        /// ActivateSubscription.
        /// </summary>
        private OptionsForm GetOptionsForm()
        {
            if (optionsForm == null)
            {
                optionsForm = new OptionsForm(this, presets.Presets);
                optionsForm.PerformRegistration += ActivateSubscription;
            }
            return optionsForm;
        }

        private OptionsForm CreateOptionsDialog()
        {
            return GetOptionsForm();
        }

        /// <summary>
        /// The history window, made once; its re-download, clear and export commands run Main's.
        /// </summary>
        private HistoryForm GetHistoryForm()
        {
            if (historyForm == null)
            {
                historyForm = new HistoryForm(this);
                historyForm.RedownloadActionClick += OnRedownloadClick;
                historyForm.ClearHistory += ClearHistory;
                historyForm.ExportHistory += ExportList;
            }
            return historyForm;
        }

        /// <summary>
        /// Takes the items removed in the history window out of the lists the history is made
        /// from, and out of the download list, which is saved as the next start's history.
        /// ShowHistoryDialog subscribes on each show, so each close unsubscribes once.
        /// </summary>
        private void OnHistoryFormClosing(object sender, FormClosingEventArgs e)
        {
            GetHistoryForm().FormClosing -= OnHistoryFormClosing;
            IList<DliItem> removed = GetHistoryForm().ItemsToRemove;
            if (removed.Count == 0)
                return;
            foreach (DliItem item in removed)
            {
                activeItems.Remove(item);
                downloadView.Items.Remove(item, true);
                downloadQueue.Items.Remove(item);
                downloadQueue.RestoredItems.Remove(item);
            }
            removed.Clear();
            downloadView.Refresh(true);
            downloadQueue.SaveItems(true);
        }
    }
}
