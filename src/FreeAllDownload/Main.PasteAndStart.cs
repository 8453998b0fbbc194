/*
 * Turns pasted text into download URLs, creates new download items, asks the user how to treat
 * pasted playlists and added URLs, and starts downloads. ParseUrls passes the text to
 * dlhpr.parseUrlsFromText, splits the semicolon-separated result and trims the list when the text
 * points at Facebook. StartDownloads numbers output files through AssignOutputIndexes, checks each
 * item, then hands the accepted items to the download helper through QueueItem.
 * AssignOutputIndexes and AssignOutputIndex share nextFileIndex under syncLock2, so file numbering
 * continues from one call to the next.
 */
namespace FreeAllDownload
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows.Forms;
    using AlnoZa.AppFx;
    using AlnoZa.AppFxApi;
    using AlnoZa.Controls;
    using AlnoZa.DialogForms;
    using AlnoZa.Utils;

    public partial class Main : DvsMain
    {
        /// <summary>
        /// Returns null for null or empty text; otherwise returns a list, which is empty when the
        /// parser finds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<string> ParseUrls(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
        
            #region Log
            if (Log.IsDebugEnabled)
                Log.Debug("processAddUrls: " + text);
            #endregion Log
        
            // Patch for automatic addition of FB DASH urls
            const string strMagicFB = "fbcdn.net/"; // to identify if Fb url was copypasted
            const string strMainFB = "facebook.com/";
            var nFBIndex = text.IndexOf(strMagicFB);
            // Holds when "fbcdn.net/" is present and at most three characters follow it; for a
            // 40-character text with the marker at index 28, 40 - 10 - 28 = 2, so the whole text
            // is replaced by "facebook.com/".
            if (nFBIndex != -1 && (text.Length - strMagicFB.Length - nFBIndex) <= 3)
                text = strMainFB;
            // patch was done
        
            var strUrlsAfter = text;
            // The same value sizes the StringBuilder and is passed to the parser as the buffer
            // size, so the two must stay equal.
            const uint capacity = 28000;
            Cursor = Cursors.WaitCursor;
            StringBuilder urlsBuffer = new StringBuilder((int)capacity);
            dlhpr.parseUrlsFromText(text, urlsBuffer, capacity);
            strUrlsAfter = urlsBuffer.ToString();
            // Length is cleared first because Capacity cannot be set below the current Length.
            urlsBuffer.Length = 0;
            urlsBuffer.Capacity = 0;
            Cursor = Cursors.Default;
        
            var lstUrlsAfter = new List<string>();
            if (!string.IsNullOrEmpty(strUrlsAfter))
            {
                // RemoveEmptyEntries drops empty pieces, so "a;;b;" yields just "a" and "b".
                List<string> urlsSplitter = new List<string>();
                const string strUrlsSplitter = ";";
                urlsSplitter.Add(strUrlsSplitter);
                lstUrlsAfter = new List<string>(strUrlsAfter.Split(urlsSplitter.ToArray(), StringSplitOptions.RemoveEmptyEntries));
            }
        
            // This logs the length of the text, which may already be the replacement
            // "facebook.com/", and not the number of URLs.
            Log.Debug("after lstUrlsAfter: " + text.Length);
        
            // limiting number of added URLs
            var nFBsearch = text.IndexOf(strMainFB); // search for magic number again
        
            // search for FB URL
            if (nFBsearch != -1 && text.Length <= nFBsearch + strMainFB.Length + 3 && lstUrlsAfter.Count > 10)
                lstUrlsAfter.RemoveRange(10, lstUrlsAfter.Count - 10);
        
            // All three trims run only when the text contains "facebook.com/"; for the text
            // "facebook.com/" alone (length 13, index 0), 13 <= 0 + 13 + 3, so the list is first
            // capped at ten; with ParseDMPlaylists off it is then cut to its first URL.
            if (nFBsearch != -1 && !GetProvider().getBool(PreferenceKeys.ParseDMPlaylists.ToString()) && lstUrlsAfter.Count > 1)
                lstUrlsAfter.RemoveRange(1, lstUrlsAfter.Count - 1);
        
            // With ParseDMPlaylists off, the list has at most one entry by now, so the reversal
            // only changes order when that preference is on.
            if (nFBsearch != -1 && lstUrlsAfter.Count > 1)
                lstUrlsAfter.Reverse();
        
            // patch end
        
            return lstUrlsAfter;
        }
        
        
        /// <summary>
        /// Builds an item in the Opening state with a fresh DliItemInfo as UserData; the numbering
        /// methods below cast UserData to DliItemInfo, so every item needs one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DliItem CreateItem(string url)
        {
            const DliItem.ItemState itemState = DliItem.ItemState.Opening;
            if (Log.IsDebugEnabled)
                Log.Debug("item added: type unknown");
        
            DliItem item = new DliItem(url);
            DliItemInfo uditem = new DliItemInfo();
        
            item.UserData = uditem;
            item.State = itemState;
        
            return item;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestoreIfMinimized()
        {
            // The window is set to Normal before BringToFront so that a dialog shown next appears
            // over a visible window.
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
        
            BringToFront();
        }
        
        /// <summary>
        /// Stores the Yes/No answer as PasteVideoAsPlaylist and the inverted check box as
        /// AskToPastePlaylist, so ticking the box turns the question off; the return value is read
        /// back from the provider after it is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConfirmPastePlaylist(string url)
        {
            bool isDemandedAgain = false;
            var msgDialog = new CheckedMessageBox(this);
            RestoreIfMinimized();
            var dialogres = msgDialog.Show(
                Tr.tr("ApplicationName"),
                Tr.tr("AskToPaste_Playlists"),
                Tr.tr("CheckBoxAskMeAgain"),
                ref isDemandedAgain);
            GetProvider().set(PreferenceKeys.PasteVideoAsPlaylist.ToString(), dialogres == DialogResult.Yes);
        
            GetProvider().set(PreferenceKeys.AskToPastePlaylist.ToString(), !isDemandedAgain);
        
            return GetProvider().getBool(PreferenceKeys.PasteVideoAsPlaylist.ToString());
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfirmPasteAddedUrls(string url, string tmsg)
        {
            // When asking is turned off, no dialog appears and the stored PasteAddedUrls answer
            // stays as it was.
            if (!GetProvider().getBool(PreferenceKeys.AskToPasteAddedUrls.ToString()))
                return;
        
            RestoreIfMinimized();
        
            bool isDemandedAgain = false;
            var msgDialog = new CheckedMessageBox(this);
            var msg = string.Format(Tr.tr("AskToSave_Base"), Tr.tr("ApplicationName"), url, Tr.tr("HowToOpen_Paste"), Tr.tr("HowToOpen_Add"));
            // A non-empty tmsg switches to a second format string that takes tmsg before the URL,
            // so the two strings have different placeholder orders.
            if (!string.IsNullOrEmpty(tmsg))
                msg = string.Format(Tr.tr("AskToSave_WithMessage"), Tr.tr("ApplicationName"), tmsg, url, Tr.tr("HowToOpen_Paste"), Tr.tr("HowToOpen_Add"));
        
            var dialogres = msgDialog.Show(
                Tr.tr("ApplicationName"),
                msg,
                Tr.tr("CheckBoxAskMeAgain"),
                ref isDemandedAgain);
        
            GetProvider().set(PreferenceKeys.PasteAddedUrls.ToString(), dialogres == DialogResult.Yes);
            GetProvider().set(PreferenceKeys.AskToPasteAddedUrls.ToString(), !isDemandedAgain);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCloseTimerTick(object sender, EventArgs e)
        {
            (sender as Timer).Stop();
            progressForm.CloseForm();
            // The text to process is taken from addTimer.Tag and is skipped when it is missing or
            // empty.
            string urlBase64 = addTimer.Tag as string;
        
            if (!string.IsNullOrEmpty(urlBase64))
                ProcessUrls(urlBase64, true, false, false, false, false);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartDownloads(DliItem item)
        {
            Log.Info("Starting downloads");
        
            // When authentication is required, the proxy must pass CheckProxy(false) before
            // settings are updated; if it fails, the method returns and nothing starts.
            if (bAuthRequired && CheckProxy(false))
                UpdateProxySettings();
            else if (bAuthRequired)
                return;
        
            LogItemMessage("Start item: ", item);
            LogPreset();
        
            var itemsToQueue = new List<DliItem>();
            AssignOutputIndexes();
        
            if (GetProvider().getBool(Defs.PN.TagsEditingEnabled.ToString()))
                NumberTracks();
        
            // A non-null item is started on its own through AddDownloadItem; null means every item
            // in downloadView is checked and queued.
            if (item != null)
            {
                if (!CheckItemForStart(item, true))
                    return;
        
                AddDownloadItem(item);
            }
            else
            {
                bool anyQueued = false;
                foreach (DliItem dli in downloadView.Items)
                {
                    if (!CheckItemForStart(dli, false))
                        continue;
        
                    // Items are marked enqueued and collected here, but reach the download helper
                    // only after the disk space check below passes.
                    EnqueueItem(dli);
                    anyQueued = true;
                    queuedItems.Add(dli);
                    RefreshItemStatus(dli);
                    itemsToQueue.Add(dli);
                }
        
                if (anyQueued)
                {
                    ulong requiredSpace;
                    // If space is short, the message shows the needed size and the root of the
                    // output folder, and ClearAllDownloads(null) runs before return, so none of
                    // the collected items are passed to QueueItem.
                    if (!HasEnoughDiskSpace(null, out requiredSpace))
                    {
                        MessageBox.Show(
                            string.Format(Tr.tr("NotEnoughDiskSpace").Replace("\\n", "\n"), FormatByteSize(requiredSpace, false), Path.GetPathRoot(getOutputFolder())),
                            Tr.tr("ApplicationName"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Asterisk);
                        ClearAllDownloads(null);
                        return;
                    }
        
                    // Items are handed to the download helper while holding setSystemProxyLocker.
                    lock (setSystemProxyLocker)
                    {
                        if (itemsToQueue.Count > 0)
                        {
                            foreach (var dli in itemsToQueue)
                                QueueItem(dli, false);
                        }
                    }
                }
            }
        
            // System sleep is turned off only when downloads go from none pending to pending;
            // hasPendingItems is set right after, so later starts skip this.
            if (!hasPendingItems)
            {
                int sleepState = SysUtils.DeactivateSystemSleep();
                Log.Debug("System sleep deactivated: " + sleepState);
            }
        
            hasPendingItems = true;
            UpdateCommandState();
            UpdateStatusBar();
            Log.Debug("Downloads started");
        }
        
        /// <summary>
        /// Each item goes to the download helper in Download mode with -1 as the last argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueueItem(DliItem dli, bool startImmediately = false)
        {
            GetDownloadHelper().AddTask(dli, VideoDownloadHelper.Mode.Download, -1);
        }
        
        /// <summary>
        /// Walks the list from last to first: with ready items A, B, C and nextFileIndex 5, C gets
        /// 5, B gets 6 and A gets 7.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssignOutputIndexes()
        {
            lock (syncLock2)
            {
                if (!GetProvider().getBool(PreferenceKeys.EnumerateOutputFileNames.ToString()))
                    return;
        
                int curidx = nextFileIndex;
                for (var i = downloadView.Items.Count - 1; i >= 0; i--)
                {
                    var item = downloadView.Items[i];
                    // Only Ready and PreReady items are numbered, and any item already holding an
                    // index above zero keeps it.
                    if (item.State != DliItem.ItemState.Ready && item.State != DliItem.ItemState.PreReady)
                        continue;
        
                    var iteminfo = item.UserData as DliItemInfo;
                    if (iteminfo.IndexToAddToFileName > 0)
                        continue;
        
                    // A multi item takes 1 when SeparateEnumeration is on; otherwise it takes the
                    // current index and reserves CheckedVideoCount numbers after it.
                    if (item.IsMultiItem)
                    {
                        if (GetProvider().getBool(PreferenceKeys.SeparateEnumeration.ToString()))
                        {
                            iteminfo.IndexToAddToFileName = 1; // first video
                        }
                        else
                        {
                            iteminfo.IndexToAddToFileName = curidx;
                            curidx += item.CheckedVideoCount;
                        }
        
                        // Sub-items get their zero-based position among the checked sub-items;
                        // with ReverseEnumeration on, three sub-items get 2, 1 and 0.
                        foreach (DliItem videoItem in iteminfo.CheckedSubItems)
                        {
                            (videoItem.UserData as DliItemInfo).IndexToAddToFileName =
                                GetProvider().getBool(PreferenceKeys.ReverseEnumeration.ToString())
                                    ? iteminfo.CheckedSubItems.Count - iteminfo.CheckedSubItems.IndexOf(videoItem) - 1
                                    : iteminfo.CheckedSubItems.IndexOf(videoItem);
                        }
        
                        continue;
                    }
        
                    iteminfo.IndexToAddToFileName = curidx++;
        
                } // for
        
                // Saving the advanced counter lets the next call continue where this one stopped.
                nextFileIndex = curidx;
            }
        }
        
        /// <summary>
        /// Numbers a single item without checking its state or an existing index, and its sub-items
        /// always get forward positions, whatever ReverseEnumeration holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AssignOutputIndex(DliItem dli)
        {
            lock (syncLock2)
            {
                if (!GetProvider().getBool(PreferenceKeys.EnumerateOutputFileNames.ToString()))
                    return;
        
                int curidx = nextFileIndex;
                var iteminfo = dli.UserData as DliItemInfo;
        
                if (dli.IsMultiItem)
                {
                    if (GetProvider().getBool(PreferenceKeys.SeparateEnumeration.ToString()))
                    {
                        iteminfo.IndexToAddToFileName = 1; // first video
                    }
                    else
                    {
                        iteminfo.IndexToAddToFileName = curidx;
                        curidx += dli.CheckedVideoCount;
                    }
        
                    foreach (DliItem videoItem in iteminfo.CheckedSubItems)
                    {
                        (videoItem.UserData as DliItemInfo).IndexToAddToFileName = iteminfo.CheckedSubItems.IndexOf(videoItem);
                    }
                }
                else
                {
                    iteminfo.IndexToAddToFileName = curidx++;
                }
        
                nextFileIndex = curidx;
            }
        }
    }
}
