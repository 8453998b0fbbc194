/*
 * Handles two asynchronous completion callbacks for the main form: a failed download of an item or
 * playlist entry, and the result of parsing a playlist. Each callback first re-invokes itself on
 * the UI thread before it touches any item. The error path finds the item by request and unit id
 * and stores the error code and message. It marks the item failed, deletes any partly written
 * output file and writes a test log once the item (or the last checked entry) is done. The
 * playlist path reads leading '$' parameters for title, user and thumbnail, then either expands
 * the item into entries (possibly starting downloads) or marks it failed. Both paths may report
 * statistics and finish with the all-items-finished check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using VideoDownloader;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Called from download helpers, possibly off the UI thread; requestId and unitId locate
        /// the main item and, for multi-item entries, the failing sub-item.
        /// </summary>
        void HandleDownloadError(ulong requestId, ulong unitId, int errorCode)
        {
            // Invoke re-enters this method on the UI thread with the same arguments; the return
            // keeps the body from running a second time on the calling thread.
            if (InvokeRequired)
            {
                VideoDownloadHelper.OnErrorEventHandler d = new VideoDownloadHelper.OnErrorEventHandler(HandleDownloadError);
                Invoke(d, new object[] { requestId, unitId, errorCode });
                return;
            }

            DliItem mainItem = null, currItem = null;
            // An unknown request or unit is ignored, so late errors for removed items change
            // nothing.
            if (!TryFindSubItem(requestId, unitId, out mainItem, out currItem))
                return;

            Log.Debug(StringTable.GetString(11406) + errorCode);

            DliItemInfo itemInfo = mainItem.UserData as DliItemInfo;
            IList<string> signatureUrls = null;

            if (mainItem.IsMultiItem && currItem != null) {
                DliItemInfo currItemInfo = currItem.UserData as DliItemInfo;
                currItemInfo.DownloadSpeed = 0d;
                currItemInfo.LastError = (uint)errorCode;
                if (itemInfo.LastError == VssErrCodes.SignatureNotFound && TryParseUrls(itemInfo.LastErrorMessage, out signatureUrls))
                    ReportSignatureError(signatureUrls);
                if (string.IsNullOrEmpty(itemInfo.LastErrorMessage)) {
                    string sFailedStageDescr = DownloadHelpers.GetErrorMessage(currItemInfo.LastError);
                    if (string.IsNullOrEmpty(sFailedStageDescr))
                        sFailedStageDescr = GetUnknownErrorText();
                    currItemInfo.LastErrorMessage = sFailedStageDescr;
                }
                DownloadHelpers.SetItemErrorStatus(currItem, currItemInfo.LastError, GetUnknownErrorText());
                currItem.State = DliItem.ItemState.Failed;
                // The per-entry test log picks NoStreams when the entry never got stream
                // definitions, otherwise DownloadFailed.
                WriteTestLog(currItem, currItemInfo.StreamDefs == null || currItemInfo.StreamDefs.Count == 0 ? TestResult.NoStreams : TestResult.DownloadFailed, true);
                // A leftover partial output file is removed; a delete failure is only logged so
                // the rest of the error handling still runs.
                if (File.Exists(currItemInfo.OutputFileNameAfterDownloading)) {
                    try {
                        File.Delete(currItemInfo.OutputFileNameAfterDownloading);
                    }
                    catch (Exception exc) {
                        Log.Debug(StringTable.GetString(11440) + currItemInfo.OutputFileNameAfterDownloading);
                        Log.Debug(exc.ToString());
                    }
                }
                // When the failing entry is the last in SubItems (for example index 2 of 3
                // entries), the main item is flagged ready to download and its estimated size is
                // recomputed.
                if (itemInfo.SubItems.IndexOf(currItem) == itemInfo.SubItems.Count - 1) {
                    itemInfo.ItemsReadyToDownload = true;
                    VideoDownloader.DownloadHelpers.UpdateEstimatedSize(mainItem, false);
                }
            }
            else if (!mainItem.IsMultiItem) {
                itemInfo.LastError = (uint)errorCode;
                if (itemInfo.LastError == VssErrCodes.SignatureNotFound && TryParseUrls(itemInfo.LastErrorMessage, out signatureUrls))
                    ReportSignatureError(signatureUrls);
                itemInfo.DownloadSpeed = 0d;
                if (string.IsNullOrEmpty(itemInfo.LastErrorMessage)) {
                    string sTestShootingMessage = DownloadHelpers.GetErrorMessage(itemInfo.LastError);
                    if (string.IsNullOrEmpty(sTestShootingMessage))
                        sTestShootingMessage = GetUnknownErrorText();
                    itemInfo.LastErrorMessage = sTestShootingMessage;
                }
                DownloadHelpers.SetItemErrorStatus(mainItem, itemInfo.LastError, GetUnknownErrorText());
                mainItem.State = DliItem.ItemState.Failed;
                if (File.Exists(itemInfo.OutputFileNameAfterDownloading)) {
                    try {
                        File.Delete(itemInfo.OutputFileNameAfterDownloading);
                    }
                    catch (Exception exc) {
                        Log.Debug(StringTable.GetString(11526) + itemInfo.OutputFileNameAfterDownloading);
                        Log.Debug(exc.ToString());
                    }
                }
            }

            // The main item's test log is written for single items every time, but for multi items
            // only when currItem is the last checked entry: with 4 checked entries, index 3
            // matches Count - 1. With a null currItem, IndexOf gives -1, which only matches an
            // empty CheckedSubItems list.
            if (!mainItem.IsMultiItem || itemInfo.CheckedSubItems.IndexOf(currItem) == itemInfo.CheckedSubItems.Count - 1) {
                TestResult result;
                if (mainItem.IsMultiItem)
                    result = TestResult.PlaylistFailed;
                else if (itemInfo.StreamDefs == null || itemInfo.StreamDefs.Count == 0)
                    result = TestResult.NoStreams;
                else
                    result = TestResult.DownloadFailed;

                // With removal requested, the item leaves the view before logging; if removal
                // throws, the log is written with false instead of true.
                if (CommandLineHelper.RemoveUrlAfterProcessing) {
                    try {
                        RemoveItemsFromView(new List<DliItem>() { mainItem });
                        WriteTestLog(mainItem, result, true);
                    }
                    catch (Exception exc) {
                        Log.Debug(StringTable.GetString(11612) + exc.ToString());
                        WriteTestLog(mainItem, result, false);
                    }
                }
                else {
                    WriteTestLog(mainItem, result, true);
                }
            }

            // Failure statistics are sent only when ads are loaded; multi items send an empty URL
            // instead of the original one.
            if (GetAdsLoaded()) {
                if (!mainItem.IsMultiItem)
                    statistics_onDownloadMediaItemFailed(errorCode, itemInfo.OriginalUrl);
                else
                    statistics_onDownloadMediaItemFailed(errorCode, "");
            }

            if (AllItemsFinished())
                OnAllItemsFinished();
        }

        /// <summary>
        /// Completion callback from PlaylistParser: sMessage carries metadata parameters and
        /// sEntries the entry lines, both joined by the same separator from the string table.
        /// </summary>
        void HandlePlaylistParsed(uint requestId, int errorCode, string sMessage, string sEntries)
        {
            if (InvokeRequired) {
                PlaylistParser.OnCompletedEventHandler d = new PlaylistParser.OnCompletedEventHandler(HandlePlaylistParsed);
                Invoke(d, new object[] { requestId, errorCode, sMessage, sEntries });
                return;
            }

            // Splitting drops empty pieces, so each parameter has at least one character and the
            // index 0 check below cannot go out of range.
            List<string> separators = new List<string>();
            separators.Add(StringTable.GetString(11662));
            List<string> saParams = new List<string>();
            if (!string.IsNullOrEmpty(sMessage))
                saParams = new List<string>(sMessage.Split(separators.ToArray(), StringSplitOptions.RemoveEmptyEntries));
            string title = null, user = null, thumb = null;
            List<string> resultLines = new List<string>();

            DliItem dli;
            // A request id with no matching item ends the callback without any change.
            TryFindItemById(requestId, out dli);
            if (dli == null)
                return;

            DliItemInfo dli_info = dli.UserData as DliItemInfo;

            // No entries for an item of subtype 1 means it is not treated as a playlist: the item
            // is removed and its original URL is submitted again through ProcessUrls.
            if (string.IsNullOrEmpty(sEntries) && dli_info.OriginalUrlSubtype == 1) {
                RemoveItem(dli, false);
                ProcessUrls(dli_info.OriginalUrl, false, true, true, false, false);
                return;
            }

            // Only the leading parameters that start with '$' are read; the first one that does
            // not stops the loop. Each value is taken from one character past the marker's
            // position, so a marker at index 6 yields the text from index 7.
            for (int q = 0; q < saParams.Count; q++) {
                if (saParams[q][0] != '$')
                    break;
                if (saParams[q].StartsWith(StringTable.GetString(11668))) {
                    int nPos = saParams[q].IndexOf(StringTable.GetString(11684));
                    if (nPos != -1)
                        title = saParams[q].Substring(nPos + 1);
                }
                else if (saParams[q].StartsWith(StringTable.GetString(11690))) {
                    int nPos = saParams[q].IndexOf(StringTable.GetString(11704));
                    if (nPos != -1)
                        user = saParams[q].Substring(nPos + 1);
                }
                else if (saParams[q].StartsWith(StringTable.GetString(11710))) {
                    int nPos = saParams[q].IndexOf(StringTable.GetString(11726));
                    if (nPos != -1)
                        thumb = saParams[q].Substring(nPos + 1);
                    // A thumbnail value starting with the matched prefix gets the other
                    // string-table text put in front of it.
                    if (thumb != null && thumb.StartsWith(StringTable.GetString(11732)))
                        thumb = StringTable.GetString(11740) + thumb;
                }
            }

            // Title is kept when none was parsed, but thumbnail and user are always overwritten,
            // possibly with null.
            if (!string.IsNullOrEmpty(title))
                dli.Title = title;
            dli.ThumbnailUrl = thumb;
            dli.User = user;

            // If application exit has been requested, the callback stops before downloading the
            // thumbnail or changing item state.
            if (appExitRequestedEvent.WaitOne(0))
                return;

            DownloadHelpers.DownloadThumbnail(dli);
            if (!string.IsNullOrEmpty(sEntries))
                resultLines = new List<string>(sEntries.Split(separators.ToArray(), StringSplitOptions.RemoveEmptyEntries));

            if (resultLines.Count > 0) {
                dli.Kind = DliItem.ItemKind.Playlist;
                dli.Title = title;
                dli.User = user;
                dli_info.InfoDetectedSuccessfully = true;
                // The format column shows the playlist label, the entry count and the items
                // caption; for example, 12 entries put 12 into the middle slot.
                dli.SelectedFormat = string.Format(StringTable.GetString(11776), GetPlaylistText(), resultLines.Count, GetItemsCaption());
                AddPlaylistEntries(dli, resultLines, dli.Thumbnail);
                dli.State = DliItem.ItemState.Ready;
                RefreshItemList();
                UpdateCommandState();
                getBannerParamsAndShowBannerInThread(3000);

                // Downloads start on their own when the auto-download preference is on, when
                // command-line URLs or a URL file were given with auto download, or when a banner
                // was shown; output indexes are assigned before starting.
                if (GetProvider().getBool(Main.PreferenceKeys.AutoDownload.ToString()) ||
                    ((!string.IsNullOrEmpty(CommandLineHelper.Urls) || !string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath)) && CommandLineHelper.AutoDownload) ||
                    bannerShown) {
                    AssignOutputIndex(dli);
                    StartDownloads(dli);
                }

                // Extenders other than the dummy one receive the newly estimated size of the
                // selection.
                if (!(appExtender is DummyExtender))
                    appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateSelectedSize(), null, null);
            }
            else {
                dli.State = DliItem.ItemState.Failed;
                // The parser's component error code is converted to an internal code before the
                // message lookup; any message already set is kept.
                dli_info.LastError = VssErrCodes.ComponentErrorToInternalError((uint)errorCode);
                if (string.IsNullOrEmpty(dli_info.LastErrorMessage)) {
                    string sError = DownloadHelpers.GetErrorMessage(dli_info.LastError);
                    if (string.IsNullOrEmpty(sError))
                        sError = GetUnknownErrorText();
                    dli_info.LastErrorMessage = sError;
                }
                DownloadHelpers.SetItemErrorStatus(dli, dli_info.LastError, GetUnknownErrorText());

                // Detection-failure test logs are written only when the EnableTestLogs preference
                // equals 1 (default 0).
                if (GetProvider().@get<int>(Main.PreferenceKeys.EnableTestLogs.ToString(), 0) == 1) {
                    TestResult nTestResult = TestResult.DetectionFailed;
                    if (CommandLineHelper.RemoveUrlAfterProcessing) {
                        try {
                            RemoveItemsFromView(new List<DliItem>() { dli });
                            WriteTestLog(dli, nTestResult, true);
                        }
                        catch (Exception) {
                            WriteTestLog(dli, nTestResult, false);
                        }
                    }
                    else {
                        WriteTestLog(dli, nTestResult, true);
                    }
                }

                // The finish check runs only for a failed parse here, since a successful one
                // leaves entries still to download.
                if (AllItemsFinished())
                    OnAllItemsFinished();
            }

            // Statistics are skipped when ads are not loaded or the item is already in
            // processedItems; after a signature failure the report also carries the original URL.
            if (!GetAdsLoaded())
                return;
            if (processedItems.Contains(dli))
                return;
            if (GetSignatureFailed()) {
                ReportMediaItemAddedWithUrl(dli_info.UrlType, dli_info.OriginalUrl);
                return;
            }
            ReportMediaItemAdded(dli_info.UrlType);
        }
    }
}
