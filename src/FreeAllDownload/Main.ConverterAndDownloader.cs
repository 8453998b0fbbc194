/*
 * Connects the main form to a media converter and two download helpers, and decides what happens
 * to each finished download. GetConverter, GetDetectHelper and GetDownloadHelper each build their
 * object on first call, keep it in a field and attach this class's callbacks, so preferences read
 * at that point are not read again later. When the download helper reports completion,
 * HandleDownloadCompleted moves to the UI thread and matches the item or playlist sub-item. It
 * then marks the item done, queues a conversion or skips it, and writes test logs and statistics.
 * GetWebProxy builds a proxy from the stored proxy preferences on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.Presets;


namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region Converter

        #region private functions

        /// <summary>
        /// Returns the shared converter and creates it on the first call. The priority and
        /// overwrite preferences are read only here, so changing them later does not affect a
        /// converter that already exists.
        /// </summary>
        private AlnoZa.VideoUtils.MediaConverter GetConverter()
        {
            if (converter == null)
            {
                converter = new MediaConverter(Log);
                // convPriority is assigned through the type name, so this value is set on
                // MediaConverter as a whole, not on this one instance.
                MediaConverter.convPriority = GetProvider().getInt(PreferenceKeys.ConversionPriority.ToString());

                converter.conversionStartEventHandler = new MediaConverter.OnConversionStartEventHandler(OnConversionStarted);
                converter.progressEventHandler = new MediaConverter.OnProgressEventHandler(OnConversionProgress);
                converter.completedEventHandler = new MediaConverter.OnCompletedEventHandler(OnConversionCompleted);
                converter.overrideExistingFiles = GetProvider().getBool(PreferenceKeys.OverrideExistingFiles.ToString());
                converter.outputNameChanged = new MediaConverter.OnOutputNameChangedEventHandler(SetOutputFileName);
                converter.errorEventHandler = new MediaConverter.OnErrorEventHandler(OnConversionError);
            }
            return converter;
        }

        /// <summary>
        /// Converter callback. It stores the converter's context id on the item info so that later
        /// converter events can be matched to the item, and it records when conversion began.
        /// </summary>
        void OnConversionStarted(ulong ctx, object item)
        {

            AlnoZa.Utils.DliItemInfo diItemInfo = item as AlnoZa.Utils.DliItemInfo;
            if (diItemInfo != null)
            {
                diItemInfo.ConversionId = ctx;
            }
            diItemInfo.StartConversionTime = DateTime.Now;
        }

        /// <summary>
        /// Converter callback for when the converter picks a different output name. Storing the
        /// name here keeps the item pointing at the file the converter actually writes.
        /// </summary>
        void SetOutputFileName(object info, string newOutputName)
        {
            AlnoZa.Utils.DliItemInfo diItemInfo = info as AlnoZa.Utils.DliItemInfo;
            diItemInfo.OutputFileNameAfterConversion = newOutputName;
        }

        #endregion

        #endregion

        #region Downloader

        #region protected functions

        /// <summary>
        /// Builds the detect helper once, using the selected preset's extension, or "" if no preset
        /// is selected. It gets only detect, error and playlist-detect handlers, with no progress
        /// or completion handlers.
        /// </summary>
        private VideoDownloadHelper GetDetectHelper()
        {
            if (audioHelper == null)
            {
                audioHelper = new VideoDownloadHelper(GetProvider(), SelectedPreset() != null ? SelectedPreset().Extension : "", Log);
                audioHelper.detectCompletedEventHandler = new VideoDownloadHelper.OnDetectCompletedEventHandler(OnDetectCompleted);
                audioHelper.errorEventHandler = new VideoDownloadHelper.OnErrorEventHandler(HandleDownloadError);
                audioHelper.playlistDetectCompletedEventHandler = new VideoDownloadHelper.OnPlaylistCompletedEventHandler(OnPlaylistCompleted);
            }
            return audioHelper;
        }

        /// <summary>
        /// A second helper instance with the full set of handlers. A finished playlist is routed to
        /// ProcessItemById and the end of all work to OnAllItemsFinished. Errors and detection
        /// share the same handlers as the detect helper.
        /// </summary>
        private VideoDownloadHelper GetDownloadHelper()
        {
            if (downloadHelper == null)
            {
                downloadHelper = new VideoDownloadHelper(GetProvider(), SelectedPreset() != null ? SelectedPreset().Extension : "", Log);

                downloadHelper.progressEventHandler =
                    new VideoDownloadHelper.OnProgressEventHandler(OnProgress);

                downloadHelper.downloadCompletedEventHandler =
                    new VideoDownloadHelper.OnCompletedEventHandler(HandleDownloadCompleted);

                downloadHelper.errorEventHandler =
                    new VideoDownloadHelper.OnErrorEventHandler(HandleDownloadError);

                downloadHelper.detectCompletedEventHandler =
                    new VideoDownloadHelper.OnDetectCompletedEventHandler(OnDetectCompleted);

                downloadHelper.playlistDownloadCompletedEventHandler =
                    new VideoDownloadHelper.OnPlaylistCompletedEventHandler(ProcessItemById);

                downloadHelper.fullCompleteEventHandler =
                    new VideoDownloadHelper.OnFullCompleteEventHandler(OnAllItemsFinished);

                downloadHelper.calcDownloadSpeedEventHandler =
                    new VideoDownloadHelper.OnCalcDownloadSpeedEventHandler(OnCalcDownloadSpeed);
            }
            return downloadHelper;
        }

        protected override WebProxy GetWebProxy()
        {
            // The field is cleared first so that a proxy from an earlier configuration is never
            // returned. The result is null when no address is configured or when construction
            // throws.
            proxy = null;

            string proxyAddress = "";
            // For any configuration other than the system or manual proxy, the address stays "",
            // so no proxy is built and null is returned.
            int proxyPort = WebDefs.kDefaultProxyPort;
            string proxyUserName = "";
            string proxyPassword = "";

            // If the preference is missing, 1 is used. The value is cast to ProxyConfiguration to
            // choose the case.
            int proxyUsed = GetProvider().@get<int>(AlnoZa.AppFxApi.Defs.CommonPN.UseProxy.ToString(), 1);

            switch ((NetUtils.ProxyConfiguration)proxyUsed)
            {
                case NetUtils.ProxyConfiguration.SystemProxy:
                    proxyAddress = GetProvider().@get<string>(AlnoZa.AppFxApi.Defs.PN.SystemProxyAddress.ToString(), "");
                    // 80 is passed to StrToIntDef as the fallback port, used when the stored port
                    // string cannot be read as a number.
                    proxyPort = FormattingFunctions.StrToIntDef(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.SystemProxyPort.ToString()), 80);
                    proxyUserName = GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.SystemProxyUserName.ToString());
                    proxyPassword = GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.SystemProxyPassword.ToString());
                    break;
                case NetUtils.ProxyConfiguration.ManualProxy:
                    proxyAddress = GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.ProxyAddress.ToString());
                    proxyPort = FormattingFunctions.StrToIntDef(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.ProxyPort.ToString()), 80);
                    proxyUserName = GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.ProxyUserName.ToString());
                    proxyPassword = GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.ProxyPassword.ToString());
                    break;
            }

            try
            {
                if (!string.IsNullOrEmpty(proxyAddress))
                {
                    // MakeFullAdress joins the address and port. If the WebProxy constructor
                    // throws on a malformed address, the handler below catches it and proxy stays
                    // null.
                    proxy = new System.Net.WebProxy(NetUtils.MakeFullAdress(proxyAddress, (proxyPort.ToString())));

                    // Credentials are attached only when a user name is set. An empty password is
                    // passed through as it is.
                    if (!string.IsNullOrEmpty(proxyUserName))
                    {
                        proxy.Credentials = new System.Net.NetworkCredential(proxyUserName, proxyPassword);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure is only written to the debug log with the configuration, address and
                // port. The method then returns whatever proxy holds.
                Log.Debug("Web Proxy uses" + ((NetUtils.ProxyConfiguration)proxyUsed).ToString()
                    + "\r\nAddress:" + proxyAddress
                    + "\r\nPort:" + proxyPort);
                Log.Debug(e.ToString());
            }
            return proxy;
        }

        #endregion

        #region private functions

        /// <summary>
        /// Download-complete callback from the download helper. If it is called off the UI thread,
        /// it calls itself again synchronously on the UI thread, so every item and view change
        /// below happens there.
        /// </summary>
        private void HandleDownloadCompleted(ulong ctx, ulong size)
        {
            if (InvokeRequired)
            {
                Invoke(new VideoDownloadHelper.OnCompletedEventHandler(HandleDownloadCompleted), new object[] { ctx, size });
                return;
            }

            DliItem item, subItem;
            // ctx and size pick out the item and, for a playlist, the finished sub-item. A
            // completion that matches nothing is ignored.
            if (!TryFindSubItem(ctx, size, out item, out subItem))
                return;

            DliItemInfo info = item.UserData as DliItemInfo;
            string presetExtension;

            // There are three paths: a multi-item with its sub-item found, a single item, or a
            // multi-item with no sub-item, which goes straight to the shared steps at the end.
            if (item.IsMultiItem && subItem != null)
            {
                DliItemInfo subInfo = subItem.UserData as DliItemInfo;
                subInfo.DownloadTime = DateTime.Now - subInfo.StartDownloadTime;
                subInfo.DownloadSpeed = 0;
                // For a sub-item, completedCount goes up before the skip or convert choice, so a
                // sub-item queued for conversion is already counted. The single-item path counts
                // only when it skips or needs no conversion.
                completedCount++;

                if (GetAdsLoaded())
                    ReportMediaItemDownloadedWithFlag((subItem.Duration > LongDurationThreshold));

                // If SkipDownloading is on and the converted file from an earlier run exists, the
                // sub-item is marked done without conversion. The early return also skips the test
                // log and the statistics at the end.
                if (GetProvider().getBool(PreferenceKeys.SkipDownloading.ToString()) &&
                    File.Exists(subInfo.OutputFileNameAfterConversion))
                {
                    subItem.State = DliItem.ItemState.Completed;
                    StampDownloadDate(subItem);
                    m_bShowOfferScreen = true;
                    return;
                }

                if (IsConversionRequired())
                {
                    presetExtension = SelectedPreset() != (AlnoZa.Presets.Preset)null ? SelectedPreset().Extension : "";
                    // The sub-item's name uses the parent's IndexToAddToFileName. The item-level
                    // path below passes -1 in that position.
                    String subOutputFile = VideoDownloader.DownloadHelpers.BuildOutputFileName(GetProvider(), subItem, presetExtension, info.IndexToAddToFileName, true);

                    // The item's own output folder is used if it has one; otherwise the global
                    // OutputFolder preference is used.
                    String subOutputFolder = string.IsNullOrEmpty(info.OutputFolder)
                        ? GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString())
                        : info.OutputFolder;

                    subOutputFile = Path.Combine(subOutputFolder, subOutputFile);
                    // When overwriting is off and the target exists, an index is appended to the
                    // name. The path is then passed through MakeCorrectPathLenght.
                    if (!GetProvider().getBool(PreferenceKeys.OverrideExistingFiles.ToString()) && File.Exists(subOutputFile))
                        subOutputFile = FileUtils.AppendIndexToFileName(subOutputFile);
                    subInfo.OutputFileNameAfterConversion =
                        FileUtils.MakeCorrectPathLenght(subOutputFile);

                    // add file to convert
                    ApplyConversionPresets();
                    // The converter reads the downloaded file and writes the computed name, and
                    // subInfo is the object passed back to the converter callbacks. The last
                    // argument is the opposite of the ConversionAfterDownload preference. The item
                    // is not marked Completed here.
                    GetConverter().addTask(subInfo.OutputFileNameAfterDownloading, subInfo.OutputFileNameAfterConversion, subInfo, SelectedPreset().AudioFormat == -2, !GetProvider().getBool(PreferenceKeys.ConversionAfterDownload.ToString()));
                }
                else
                {
                    // With no conversion, the sub-item is finished right away: subtitles are
                    // fetched if enabled, the state and date are set, artwork is applied and a
                    // success test log is written. The view is not refreshed here.
                    WriteExtraDebugLog(subItem);

                    if (GetProvider().getBool(PreferenceKeys.DownloadSubtitles.ToString()))
                    {
                        DownloadSubtitles(subItem);
                    }

                    subItem.State = DliItem.ItemState.Completed;
                    StampDownloadDate(subItem);
                    ApplyArtwork(subItem);
                    m_bShowOfferScreen = true;
                    WriteTestLog(subItem, TestResult.DownloadingSuccess, true);
                }
            }
            else if (!item.IsMultiItem)
            {
                // The download time is the time since StartDownloadTime, and the speed is set to
                // zero once the item is finished.
                info.DownloadTime = DateTime.Now - info.StartDownloadTime;
                info.DownloadSpeed = 0;

                if (GetAdsLoaded())
                    ReportMediaItemDownloadedWithFlag((item.Duration > LongDurationThreshold));

                if (GetProvider().getBool(PreferenceKeys.SkipDownloading.ToString()) &&
                    File.Exists(info.OutputFileNameAfterConversion))
                {
                    m_bShowOfferScreen = true;
                    completedCount++;
                    item.State = DliItem.ItemState.Completed;
                    StampDownloadDate(item);
                    UpdateItemView(item);
                    return;
                }

                // Even when conversion is required, items with UrlType 7600 or 7601 take the
                // completed path without conversion.
                if (IsConversionRequired() && info.UrlType != 7601 && info.UrlType != 7600)
                {
                    presetExtension = SelectedPreset() != (AlnoZa.Presets.Preset)null ? SelectedPreset().Extension : "";
                    String outputFile = VideoDownloader.DownloadHelpers.BuildOutputFileName(GetProvider(), item, presetExtension, -1, true);

                    String outputFolder = string.IsNullOrEmpty(info.OutputFolder)
                        ? GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString())
                        : info.OutputFolder;

                    outputFile = Path.Combine(outputFolder, outputFile);
                    if (!GetProvider().getBool(PreferenceKeys.OverrideExistingFiles.ToString()) && File.Exists(outputFile))
                        outputFile = FileUtils.AppendIndexToFileName(outputFile);
                    info.OutputFileNameAfterConversion =
                        FileUtils.MakeCorrectPathLenght(outputFile);

                    // add file to convert
                    ApplyConversionPresets();
                    GetConverter().addTask(info.OutputFileNameAfterDownloading, info.OutputFileNameAfterConversion, info, SelectedPreset().AudioFormat == -2, !GetProvider().getBool(PreferenceKeys.ConversionAfterDownload.ToString()));
                }
                else
                {
                    WriteExtraDebugLog(item);

                    if (GetProvider().getBool(PreferenceKeys.DownloadSubtitles.ToString()))
                    {
                        DownloadSubtitles(item);
                    }

                    m_bShowOfferScreen = true;
                    completedCount++;
                    item.State = DliItem.ItemState.Completed;
                    StampDownloadDate(item);
                    ApplyArtwork(item);
                    UpdateItemView(item);
                }
            }

            // This runs only when no conversion is required. For a multi-item it runs only on the
            // last entry of info.SubItems; with three sub-items, only the one at index 2 gets
            // here.
            if (!IsConversionRequired())
            {
                if (!item.IsMultiItem || info.SubItems.IndexOf(subItem) == info.SubItems.Count - 1)
                {
                    TestResult result = item.IsMultiItem ? TestResult.DownloadingUnknownUrlItem : TestResult.DownloadingSuccess;

                    // When the command-line option to remove processed URLs is set, the item is
                    // removed from the view. If removal throws, the test log records false.
                    if (CommandLineHelper.RemoveUrlAfterProcessing)
                    {
                        try
                        {
                            RemoveItemsFromView(new List<DliItem>() { item });
                            WriteTestLog(item, result, true);
                        }
                        catch (System.Exception)
                        {
                            WriteTestLog(item, result, false);
                        }
                    }
                    else
                    {
                        WriteTestLog(item, result, true);
                    }
                }
            }

            // For a multi-item, statistics report the sub-item's URL type and size, and add the
            // original URL only when GetSignatureFailed is true. A single item reports its type
            // and original URL.
            if (GetAdsLoaded())
            {
                if (item.IsMultiItem)
                {
                    DliItemInfo subItemInfo = subItem.UserData as DliItemInfo;
                    if (GetSignatureFailed())
                        ReportMediaItemDownloadedWithSizeAndUrl(subItemInfo.UrlType, (long)subItemInfo.TotalSize, subItemInfo.OriginalUrl);
                    else
                        statistics_onMediaItemDownloaded(subItemInfo.UrlType, (long)subItemInfo.TotalSize);
                }
                else
                {
                    ReportMediaItemDownloadedWithUrl(info.UrlType, info.OriginalUrl);
                }
            }
        }

        #endregion

        #endregion
    }
}
