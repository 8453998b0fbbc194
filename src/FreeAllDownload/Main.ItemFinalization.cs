 /*
  * Finalizes a multi-item (playlist) download after its processing callback fires, and saves
  * closed captions as SRT files. ProcessItemById moves to the UI thread and records the selected
  * duration and readiness. It then refreshes the size estimate and stops while any checked
  * sub-item is still running. Otherwise it refreshes the view and, when ads are loaded, reports
  * completion or failure to statistics. DownloadSubtitles fetches each caption URL to a temporary
  * file beside the output, converts it to a suffixed SRT file and deletes the temporary file.
  */
 using System;
using System.IO;
using System.Net;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Utils;
using VideoDownloader;
namespace FreeAllDownload
{
   public partial class Main : DvsMain
   {
        private void ProcessItemById(ulong uniqueId)
        {
            VideoDownloadHelper.OnPlaylistCompletedEventHandler onPlaylistCompletedEventHandler;
            DliItem dliItem;
            DliItemInfo userData;

            if (InvokeRequired)
            {
                // Off the UI thread, the method re-runs itself through the handler delegate.
                // Invoke blocks until the UI-thread call finishes, and the original call then
                // returns.
                onPlaylistCompletedEventHandler = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(ProcessItemById);
                Invoke(onPlaylistCompletedEventHandler, uniqueId);
                return;
            }

            if (!this.TryFindItemById(uniqueId, out dliItem))
                return;
            // Single items are not finalized here; only multi items continue.
            if (!dliItem.IsMultiItem)
                return;

            userData = dliItem.UserData as DliItemInfo;
            // The cast truncates any fractional duration.
            dliItem.Duration = (int)userData.SelectedVideosDuration;
            userData.ItemsReadyToDownload = true;
            DownloadHelpers.UpdateEstimatedSize(dliItem, true);

            // While any checked sub-item is still running, the item is left unrefreshed and
            // unreported, so statistics are not sent yet.
            if (HasCancelledSubItems(dliItem))
                return;

            UpdateItemView(dliItem);

            if (!GetAdsLoaded())
                return;

            if (dliItem.State == DliItem.ItemState.Completed)
                ReportMediaItemDownloadedWithUrl(userData.UrlType, userData.OriginalUrl);
            else if (dliItem.State == DliItem.ItemState.Failed)
                this.statistics_onDownloadMediaItemFailed((int) userData.LastError, userData.OriginalUrl);
        }

      
        /// <summary>
        /// Returns true when any checked sub-item is in a state other than Completed, Cancelled or
        /// Failed. A null item, null user data or a null sub-item list yields false.
        /// </summary>
        private bool HasCancelledSubItems(DliItem item)
      {
          DliItemInfo userData;
            
         if (item == null)
            return false;
         userData = item.UserData as DliItemInfo;
         if (userData == null)
            return false;
          if (userData.CheckedSubItems == null)
            return false;
            
        foreach (DliItem item2 in userData.CheckedSubItems)
        {
            if (item2.State != DliItem.ItemState.Completed && item2.State != DliItem.ItemState.Cancelled &&
                item2.State != DliItem.ItemState.Failed)
                return true;
        }
        
        return false;
    }

        
        private void UpdateItemView(DliItem item)
        {
            UpdateItemStateFromChildren(item);
            InsertQueuedItem(item);
            UpdateControls();
            
            if (playlistForm != null)
            {
                // This direct cast throws if UserData is not a DliItemInfo.
                var userData = ((DliItemInfo) item.UserData).Id;
                playlistForm.DisableControls(userData);
            }
            
            // Only items whose state is Completed after recomputation from their children are
            // added to activeItems.
            if (item.State == DliItem.ItemState.Completed)
                activeItems.Add(item);

            downloadView.Refresh(true);
            UpdateStatusBar();
            SaveAndRefreshList();
        }

      
        private void DownloadSubtitles(DliItem item)
      {
         DliItemInfo userData;
         string[] ccUrls;
         string szUrl;
         string fn;
         int ix;
         string szSrtContent;
         string szSrtFile;
         WebClient webClient;

         userData = item.UserData as DliItemInfo;
            
        if (userData.CcUrls == null || userData.CcUrls.Length == 0)
            return;

        // The converted file is preferred when it exists. Appending ".srt" gives a temporary path,
        // such as "clip.mp4.srt", that each caption URL overwrites in turn.
        fn = File.Exists(userData.OutputFileNameAfterConversion) ? userData.OutputFileNameAfterConversion : userData.OutputFileNameAfterDownloading;
        fn = fn + ".srt";

        ccUrls = userData.CcUrls;
        for (ix = 0; ix < ccUrls.Length; ix++)
        {
            szUrl = ccUrls[ix];

            webClient = new WebClient();
            if (GetWebProxy() != null)
                webClient.Proxy = GetWebProxy();
            webClient.DownloadFile(szUrl, fn);

            szSrtContent = "";
            try
            {
                // The suffix is the text from five characters after the first "http" up to the
                // next quote. If no quote follows, endpos is -1, Substring throws, and the suffix
                // stays empty.
                int startpos = szUrl.IndexOf("http", StringComparison.Ordinal) + 5;
                int endpos = szUrl.IndexOf("\"", startpos, StringComparison.Ordinal);
                szSrtContent = szUrl.Substring(startpos, endpos - startpos);
            }
            catch (Exception e)
            {
                Log.Debug("m_listview_DownloadItemStateChanged.NewValue exception 1  :: "+ szUrl +"URL  "+ e.ToString());
            }

            if (szSrtContent != "")
                szSrtContent = "." + szSrtContent;

            // With fn "clip.mp4.srt" and suffix ".xy", the target becomes "clip.mp4.xy.srt" in the
            // same directory.
            szSrtFile = Path.GetFileNameWithoutExtension(fn) + szSrtContent;
            szSrtFile = szSrtFile + ".srt";
            szSrtFile = Path.Combine(Path.GetDirectoryName(fn), szSrtFile);
            if (File.Exists(szSrtFile))
                szSrtFile = FileUtils.AppendIndexToFileName(szSrtFile);

            Google2SRTConverter.SaveToSrt(fn, szSrtFile);

            try
            {
                // Removing the temporary download is best effort; a failure is only logged.
                File.Delete(fn);
            }
            catch (Exception e)
            {
                Log.Debug("DliStateChanged.NewValue ())  Exception  " + e.ToString());
            }
        }
    }
   }
}
