/*
 * Handles callbacks from the download engine and turns pasted text into a list of URLs. Each
 * callback first re-runs itself on the UI thread through Invoke. It then uses TryFindSubItem to
 * map the engine handles to a list item and, for a playlist, to one of its sub-items. Detection
 * copies metadata onto the item, picks a stream format and may start the download; progress and
 * speed reports update state and percentages; playlist completion fixes the total duration and
 * marks the playlist ready. Per-item data such as StreamDefs, SubItems and DownloadSpeed lives in
 * the DliItemInfo held in UserData.
 */
namespace FreeAllDownload
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using AlnoZa.AppFx;
    using AlnoZa.AppFxApi;
    using AlnoZa.Presets;
    using AlnoZa.Utils;
    using VideoDownloader;

    public partial class Main : DvsMain
    {
        /// <summary>
        /// Splits on line breaks, trims each line and keeps the non-empty ones, so "a\r\n b " gives
        /// ["a","b"]. It returns false only when the split finds no pieces at all, as for "". Text
        /// like "  \n " still returns true, with an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryParseUrls(string strInput, out IList<string> urls)
        {
            urls = new List<string>();

            // RemoveEmptyEntries drops the empty pieces between consecutive breaks, so blank lines
            // never reach the loop.
            string[] urlLines = strInput.Split(new string[] { "\r\n", "\r", "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (urlLines.Length <= 0)
            {
                return false;
            }

            foreach (string urlSection in urlLines)
            {
                string url = urlSection.Trim();
                if (!string.IsNullOrEmpty(url))
                {
                    urls.Add(url);
                }
            }

            return true;
        }

        /// <summary>
        /// Copies what detection found from userData onto the list item or playlist sub-item and
        /// marks it Ready. For a single item it may also start the download at once. It then writes
        /// test logs, reports the added item and sends the new estimated size to the extender.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDetectCompleted(ulong hID, ulong hItem, object userData)
        {
            if (InvokeRequired)
            {
                // Invoke blocks until the re-entered call has run on the UI thread, so this call
                // has nothing left to do.
                this.Invoke(new VideoDownloadHelper.OnDetectCompletedEventHandler(OnDetectCompleted), new object[] { hID, hItem, userData });
                return;
            }

            DliItem srcDi = (DliItem)userData;
            DliItem di;
            DliItem subDi;

            if (!TryFindSubItem(hID, hItem, out di, out subDi))
            {
                return;
            }

            if (userData == null)
            {
                return;
            }

            WriteExtraDebugLogDBG("Detect completed", di);
            DliItemInfo dii = di.UserData as DliItemInfo;

            if (di.IsMultiItem && subDi != null)
            {
                subDi.Duration = srcDi.Duration;
                if (subDi.Thumbnail == null && srcDi.Thumbnail != null)
                {
                    subDi.Thumbnail = srcDi.Thumbnail;
                }

                if (!string.IsNullOrEmpty(srcDi.ThumbnailUrl))
                {
                    subDi.ThumbnailUrl = srcDi.ThumbnailUrl;
                    CreateThumbnailPath(subDi);
                }

                subDi.Title = srcDi.Title;
                subDi.User = srcDi.User;
                subDi.State = DliItem.ItemState.Ready;

                // Playlist entries take their format from the playlist's DefaultFormatForPlaylist,
                // not from the global quality preference.
                DownloadHelpers.SelectStreamFormat(presets.Presets, dii.DefaultFormatForPlaylist, subDi, GetProvider().getBool(PreferenceKeys.PreferMP4.ToString()));
                // The parent's duration is recomputed from the selected videos after every
                // sub-item, so it grows as detection goes on.
                di.Duration = (int)dii.SelectedVideosDuration;

                if (!CommandLineHelper.AutoDownload)
                {
                    WriteTestLog(subDi, TestResult.DetectionSuccess, false);
                }

                // The playlist becomes ready to download only when the detected sub-item is the
                // last one in SubItems.
                if (dii.SubItems.IndexOf(subDi) == dii.SubItems.Count - 1)
                {
                    dii.ItemsReadyToDownload = true;
                }

                DownloadHelpers.UpdateEstimatedSize(di, true);
            }
            else if (!di.IsMultiItem)
            {
                di.Duration = srcDi.Duration;
                di.ThumbnailUrl = srcDi.ThumbnailUrl;
                if (di.Thumbnail == null && srcDi.Thumbnail != null)
                {
                    di.Thumbnail = srcDi.Thumbnail;
                }

                di.Title = srcDi.Title;
                di.User = srcDi.User;
                if (!string.IsNullOrEmpty(srcDi.YTArtworkPath))
                {
                    di.YTArtworkPath = srcDi.YTArtworkPath;
                }

                dii.InfoDetectedSuccessfully = true;
                // Single items use the DesiredVideoQuality preference, with PreferMP4 as a
                // tie-breaker input.
                DownloadHelpers.SelectStreamFormat(presets.Presets, GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString()), di, GetProvider().getBool(PreferenceKeys.PreferMP4.ToString()));
                // The stream list comes from the detection result's own info, then is sorted with
                // ViewStateHolder.
                dii.StreamDefs = (srcDi.UserData as DliItemInfo).StreamDefs;
                dii.StreamDefs.Sort(ViewStateHolder);
                dii.OutputFolder = GetProvider().getString(Defs.PN.OutputFolder.ToString());

                di.State = DliItem.ItemState.Ready;

                RefreshItemList();
                UpdateControls();
                getBannerParamsAndShowBannerInThread(3000);

                // Command-line auto-download needs both URLs (inline or from a file) and the
                // AutoDownload flag.
                bool commandLineAutoDownload = (!string.IsNullOrEmpty(CommandLineHelper.Urls) || !string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath))
                    && CommandLineHelper.AutoDownload;

                // Any one of the preference, the command-line mode or a shown banner is enough to
                // assign an output index and start.
                if (GetProvider().getBool(PreferenceKeys.AutoDownload.ToString()) || commandLineAutoDownload || bannerShown)
                {
                    AssignOutputIndex(di);
                    StartDownloads(di);
                }
            }

            // A test result is logged once per item: every time for single items, and for a
            // playlist only on its last sub-item.
            if (!CommandLineHelper.AutoDownload
                && (!di.IsMultiItem || dii.SubItems.IndexOf(subDi) == dii.SubItems.Count - 1))
            {
                TestResult result = di.IsMultiItem ? TestResult.PlaylistDetectionSuccess : TestResult.DetectionSuccess;
                if (CommandLineHelper.RemoveUrlAfterProcessing)
                {
                    try
                    {
                        RemoveItemsFromView(new List<DliItem>() { di });
                        WriteTestLog(di, result, true);
                    }
                    catch (Exception)
                    {
                        // If removing the item from the view throws, the same result is logged
                        // with false.
                        WriteTestLog(di, result, false);
                    }
                }
                else
                {
                    WriteTestLog(di, result, true);
                }

                // The app exits only when the Exit flag is set and no other item is still in
                // progress.
                if (!HasItemsInProgress() && CommandLineHelper.Exit)
                {
                    Application.Exit();
                }
            }

            // Playlists and items already in processedItems are not reported.
            if (GetAdsLoaded() && !processedItems.Contains(di) && !di.IsMultiItem)
            {
                if (GetSignatureFailed())
                {
                    ReportMediaItemAddedWithUrl(dii.UrlType, dii.OriginalUrl);
                }
                else
                {
                    ReportMediaItemAdded(dii.UrlType);
                }
            }

            // A DummyExtender gets no size update.
            if (appExtender is DummyExtender)
            {
                return;
            }

            appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateSelectedSize(), null, null);
        }

        /// <summary>
        /// Normalizes a progress report, which is either DownloadProgressData (with speed divided
        /// by 1024) or a boxed double. It then updates the matching item unless that item is Paused
        /// or Cancelled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnProgress(ulong hID, ulong hItem, object progressData)
        {
            if (InvokeRequired)
            {
                this.Invoke(new VideoDownloadHelper.OnProgressEventHandler(OnProgress), new object[] { hID, hItem, progressData });
                return;
            }

            double progress = 0d;
            double speed = 0d;

            DownloadProgressData data = progressData as DownloadProgressData;
            if (data != null)
            {
                progress = data.dProgress;
                speed = data.dSpeed / 1024d;
            }
            else
            {
                // Anything other than a boxed double makes this unboxing cast throw.
                progress = (double)progressData;
            }

            // Values outside (0, 100] are dropped: 0 is ignored, while 100 is applied.
            if (progress <= 0d)
            {
                return;
            }

            if (progress > 100d)
            {
                return;
            }

            // Once actionButton2 is disposed, no further progress is applied.
            if (actionButton2.IsDisposed)
            {
                return;
            }

            DliItem di;
            DliItem subDi;

            if (!TryFindSubItem(hID, hItem, out di, out subDi))
            {
                return;
            }

            if (di.IsMultiItem && subDi != null)
            {
                // A paused or stopped sub-item keeps its state (a report sent just before Stop all
                // arrives after it), and the playlist total is not recomputed for it.
                if (subDi.State != DliItem.ItemState.Paused && subDi.State != DliItem.ItemState.Cancelled)
                {
                    subDi.State = DliItem.ItemState.Downloading;
                    subDi.Progress = (float)progress;
                    // A zero speed keeps the last known speed instead of overwriting it.
                    if (speed > 0d)
                    {
                        (subDi.UserData as DliItemInfo).DownloadSpeed = speed;
                    }

                    // The playlist percentage is derived from its sub-items, taking the
                    // ConversionNeeded preference into account. For example, 42.6 shows as "43%"
                    // in Status.
                    float totalProgress = DownloadHelpers.CalculateItemProgress(di, GetProvider().getBool(PreferenceKeys.ConversionNeeded.ToString()));
                    di.Progress = totalProgress;
                    di.Status = string.Format("{0:0}%", totalProgress);
                    di.State = DliItem.ItemState.Processing;
                }
            }
            else if (!di.IsMultiItem && di.State != DliItem.ItemState.Paused && di.State != DliItem.ItemState.Cancelled)
            {
                di.State = DliItem.ItemState.Downloading;
                di.Progress = (float)progress;
                if (speed > 0d)
                {
                    (di.UserData as DliItemInfo).DownloadSpeed = speed;
                }
            }

            // This runs even when no item changed, so the overall display is refreshed on every
            // accepted report.
            UpdateProgress(false);
        }

        /// <summary>
        /// Stores the reported speed unchanged, with no division, on the matching sub-item or
        /// single item. A playlist report with no matching sub-item changes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCalcDownloadSpeed(ulong hID, ulong hItem, double speed)
        {
            if (InvokeRequired)
            {
                this.Invoke(new VideoDownloadHelper.OnCalcDownloadSpeedEventHandler(OnCalcDownloadSpeed), new object[] { hID, hItem, speed });
                return;
            }

            DliItem di;
            DliItem subDi;

            if (!TryFindSubItem(hID, hItem, out di, out subDi))
            {
                return;
            }

            if (di.IsMultiItem && subDi != null)
            {
                (subDi.UserData as DliItemInfo).DownloadSpeed = speed;
            }
            else if (!di.IsMultiItem)
            {
                (di.UserData as DliItemInfo).DownloadSpeed = speed;
            }
        }

        /// <summary>
        /// Applies only to playlist items. It fixes the total duration from the selected videos,
        /// marks the playlist ready to download and recomputes its estimated size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPlaylistCompleted(ulong hID)
        {
            if (InvokeRequired)
            {
                this.Invoke(new VideoDownloadHelper.OnPlaylistCompletedEventHandler(ProcessItemById), new object[] { hID });
                return;
            }

            DliItem di;

            if (!TryFindItemById(hID, out di) || !di.IsMultiItem)
            {
                return;
            }

            DliItemInfo dii = di.UserData as DliItemInfo;
            // These are the same steps the last sub-item's detection performs, so either path
            // leaves the playlist in the same state.
            di.Duration = (int)dii.SelectedVideosDuration;
            dii.ItemsReadyToDownload = true;

            DownloadHelpers.UpdateEstimatedSize(di, true);
        }
    }
}
