/*
 * Exposes each text of the downloader programs as a static property that looks up the resource
 * entry of the same name through one shared ResourceManager. The manager is built on the first
 * read and reused afterwards. Every property call asks it again, in Culture when that is set and
 * in the current UI culture otherwise, so a change of either shows on the next read. A property
 * returns null when its entry is found neither in the chosen culture nor in its fallbacks.
 */
using System.Globalization;
using System.Resources;

namespace AlnoZa.YouTubeResources
{
    /// <summary>
    /// Texts of the video downloader programs: messages, menu items and option captions.
    /// The texts are in Strings.resx beside this file, embedded as AlnoZa.YouTubeResources.Strings.resources.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Null until the ResourceManager getter first runs; only that getter assigns it.
        /// </summary>
        static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            // The literal base name must stay equal to the embedded resource's name minus
            // .resources; moving or renaming the resx changes that name and makes every lookup
            // throw MissingManifestResourceException.
            get { return resourceManager ?? (resourceManager = new ResourceManager("AlnoZa.YouTubeResources.Strings", typeof(Strings).Assembly)); }
        }

        /// <summary>The culture the texts are read in; null for the thread's UI culture.</summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// nameof turns the property name into the key at compile time, so the key is always
        /// spelled as the property; renaming a property without renaming its resx entry makes it
        /// return null.
        /// </summary>
        public static string AccessVideoWithBrowser => ResourceManager.GetString(nameof(AccessVideoWithBrowser), Culture);
        /// <summary>
        /// Keys are matched case-sensitively by default, so the lowercase start of this and the
        /// other ListViewItem names must stay as the resx has them.
        /// </summary>
        public static string authorListViewItem => ResourceManager.GetString(nameof(authorListViewItem), Culture);
        public static string ChooseSpecificVideosPlaylistsToDownload => ResourceManager.GetString(nameof(ChooseSpecificVideosPlaylistsToDownload), Culture);
        public static string CloseBrowserQuestion => ResourceManager.GetString(nameof(CloseBrowserQuestion), Culture);
        public static string ConfigureOurSoftware => ResourceManager.GetString(nameof(ConfigureOurSoftware), Culture);
        /// <summary>
        /// The troubleshooter dialog uses this as the caption of its proxy group.
        /// </summary>
        public static string ConfigureProxyServer => ResourceManager.GetString(nameof(ConfigureProxyServer), Culture);
        /// <summary>
        /// This, IfNetworkBehindProxy, InternetConnectionError, MakeSureYouCanSuccessfully and
        /// TemporarilyDisableSoftware form the troubleshooter's advice text, which its constructor
        /// reads once, so a later Culture change leaves an open dialog unchanged.
        /// </summary>
        public static string ContactInternetProvider => ResourceManager.GetString(nameof(ContactInternetProvider), Culture);
        public static string ContactSupportTeam => ResourceManager.GetString(nameof(ContactSupportTeam), Culture);
        public static string ContactToSupport => ResourceManager.GetString(nameof(ContactToSupport), Culture);
        public static string ConversionError => ResourceManager.GetString(nameof(ConversionError), Culture);
        public static string ConvertTo => ResourceManager.GetString(nameof(ConvertTo), Culture);
        public static string Daily => ResourceManager.GetString(nameof(Daily), Culture);
        public static string DescribeProblem => ResourceManager.GetString(nameof(DescribeProblem), Culture);
        public static string Description => ResourceManager.GetString(nameof(Description), Culture);
        public static string DetectAll => ResourceManager.GetString(nameof(DetectAll), Culture);
        public static string DetectOnlyPictures => ResourceManager.GetString(nameof(DetectOnlyPictures), Culture);
        public static string DetectOnlyVideos => ResourceManager.GetString(nameof(DetectOnlyVideos), Culture);
        public static string DiscSpace => ResourceManager.GetString(nameof(DiscSpace), Culture);
        public static string DontShowAgain => ResourceManager.GetString(nameof(DontShowAgain), Culture);
        public static string downloadDateListViewItem => ResourceManager.GetString(nameof(downloadDateListViewItem), Culture);
        public static string DownloadingError => ResourceManager.GetString(nameof(DownloadingError), Culture);
        public static string DownloadInProgress => ResourceManager.GetString(nameof(DownloadInProgress), Culture);
        public static string DownloadOnly => ResourceManager.GetString(nameof(DownloadOnly), Culture);
        public static string DynUpdateApplied => ResourceManager.GetString(nameof(DynUpdateApplied), Culture);
        public static string Error => ResourceManager.GetString(nameof(Error), Culture);
        public static string FfmpegNotResolved => ResourceManager.GetString(nameof(FfmpegNotResolved), Culture);
        public static string IfNetworkBehindProxy => ResourceManager.GetString(nameof(IfNetworkBehindProxy), Culture);
        public static string InstallFlashPlayer => ResourceManager.GetString(nameof(InstallFlashPlayer), Culture);
        /// <summary>
        /// If one of the advice entries is missing, string concatenation treats the null as empty,
        /// so that advice line shows a bare dash instead of failing.
        /// </summary>
        public static string InternetConnectionError => ResourceManager.GetString(nameof(InternetConnectionError), Culture);
        public static string ItunesUnsupportedMessage => ResourceManager.GetString(nameof(ItunesUnsupportedMessage), Culture);
        public static string ItunesUnsupportedTitle => ResourceManager.GetString(nameof(ItunesUnsupportedTitle), Culture);
        public static string LatestFrom => ResourceManager.GetString(nameof(LatestFrom), Culture);
        public static string LatestFunnyFrom => ResourceManager.GetString(nameof(LatestFunnyFrom), Culture);
        public static string LoginNicoVideoAccount => ResourceManager.GetString(nameof(LoginNicoVideoAccount), Culture);
        public static string MakeSureYouCanSuccessfully => ResourceManager.GetString(nameof(MakeSureYouCanSuccessfully), Culture);
        public static string MenuOpen => ResourceManager.GetString(nameof(MenuOpen), Culture);
        public static string MenuPlay => ResourceManager.GetString(nameof(MenuPlay), Culture);
        public static string Monthly => ResourceManager.GetString(nameof(Monthly), Culture);
        public static string NetworkConnectionRefused => ResourceManager.GetString(nameof(NetworkConnectionRefused), Culture);
        public static string NotEnoughSpaceForUrls => ResourceManager.GetString(nameof(NotEnoughSpaceForUrls), Culture);
        public static string NoteSome3rdPartyAcc => ResourceManager.GetString(nameof(NoteSome3rdPartyAcc), Culture);
        public static string NoValidUrlsInClipboard => ResourceManager.GetString(nameof(NoValidUrlsInClipboard), Culture);
        public static string NoVideoSelected => ResourceManager.GetString(nameof(NoVideoSelected), Culture);
        public static string NoVideoToDownload => ResourceManager.GetString(nameof(NoVideoToDownload), Culture);
        public static string numberingListViewItem => ResourceManager.GetString(nameof(numberingListViewItem), Culture);
        public static string origYouTubeTitleListViewItem => ResourceManager.GetString(nameof(origYouTubeTitleListViewItem), Culture);
        public static string PreferVideoFormat => ResourceManager.GetString(nameof(PreferVideoFormat), Culture);
        public static string PresetNotEnoughBitrate => ResourceManager.GetString(nameof(PresetNotEnoughBitrate), Culture);
        public static string ReDownloadUrl => ResourceManager.GetString(nameof(ReDownloadUrl), Culture);
        public static string RePasteLink => ResourceManager.GetString(nameof(RePasteLink), Culture);
        /// <summary>
        /// The key is this exact spelling, so changing the property name alone would stop the
        /// lookup from finding its entry.
        /// </summary>
        public static string RequesetedVideoNotAvailable => ResourceManager.GetString(nameof(RequesetedVideoNotAvailable), Culture);
        public static string Resolution => ResourceManager.GetString(nameof(Resolution), Culture);
        public static string resolutionStandardListViewItem => ResourceManager.GetString(nameof(resolutionStandardListViewItem), Culture);
        public static string RestartBrowser => ResourceManager.GetString(nameof(RestartBrowser), Culture);
        public static string RestartProgram => ResourceManager.GetString(nameof(RestartProgram), Culture);
        public static string RetryItemUnknownFormat => ResourceManager.GetString(nameof(RetryItemUnknownFormat), Culture);
        public static string RetrySingularItemTitle => ResourceManager.GetString(nameof(RetrySingularItemTitle), Culture);
        public static string RTMPSupportedInPremium => ResourceManager.GetString(nameof(RTMPSupportedInPremium), Culture);
        public static string SelectVideosToDownload => ResourceManager.GetString(nameof(SelectVideosToDownload), Culture);
        public static string SetDefaultFormat => ResourceManager.GetString(nameof(SetDefaultFormat), Culture);
        public static string ShowAllFormatsForThisVideo => ResourceManager.GetString(nameof(ShowAllFormatsForThisVideo), Culture);
        public static string SignInTouTubeAndPasteLinkAgain => ResourceManager.GetString(nameof(SignInTouTubeAndPasteLinkAgain), Culture);
        public static string SignInYouTube => ResourceManager.GetString(nameof(SignInYouTube), Culture);
        public static string SourceOutOfValidBitrate => ResourceManager.GetString(nameof(SourceOutOfValidBitrate), Culture);
        public static string StopDownloadQuestion => ResourceManager.GetString(nameof(StopDownloadQuestion), Culture);
        public static string StopProcessQuestion => ResourceManager.GetString(nameof(StopProcessQuestion), Culture);
        public static string TemporarilyDisableSoftware => ResourceManager.GetString(nameof(TemporarilyDisableSoftware), Culture);
        public static string ThisVideoHasNoVideoStream => ResourceManager.GetString(nameof(ThisVideoHasNoVideoStream), Culture);
        public static string ThisVideoIsNoLongerAvailable => ResourceManager.GetString(nameof(ThisVideoIsNoLongerAvailable), Culture);
        public static string ThisVideoIsPrivate => ResourceManager.GetString(nameof(ThisVideoIsPrivate), Culture);
        public static string ThisVideoRequiresAgeVerificationDoItNow => ResourceManager.GetString(nameof(ThisVideoRequiresAgeVerificationDoItNow), Culture);
        public static string ToDownloadSingleLink => ResourceManager.GetString(nameof(ToDownloadSingleLink), Culture);
        public static string TooManyVideos => ResourceManager.GetString(nameof(TooManyVideos), Culture);
        public static string ToUseProxy => ResourceManager.GetString(nameof(ToUseProxy), Culture);
        public static string TryProxyFromOtherCountries => ResourceManager.GetString(nameof(TryProxyFromOtherCountries), Culture);
        public static string TryYTDownloaderLite => ResourceManager.GetString(nameof(TryYTDownloaderLite), Culture);
        public static string UnsupportedFilesByiTunesExist => ResourceManager.GetString(nameof(UnsupportedFilesByiTunesExist), Culture);
        public static string uploadDateListViewItem => ResourceManager.GetString(nameof(uploadDateListViewItem), Culture);
        public static string UrlIsProcessing => ResourceManager.GetString(nameof(UrlIsProcessing), Culture);
        public static string URLNotSupported => ResourceManager.GetString(nameof(URLNotSupported), Culture);
        public static string UseCookiesTooltip => ResourceManager.GetString(nameof(UseCookiesTooltip), Culture);
        public static string UseCookiesWillBeEnabled => ResourceManager.GetString(nameof(UseCookiesWillBeEnabled), Culture);
        public static string VerificationCodeShallBeEnteredInTheBrowser => ResourceManager.GetString(nameof(VerificationCodeShallBeEnteredInTheBrowser), Culture);
        public static string VerifyAgeAndRedownloadLink => ResourceManager.GetString(nameof(VerifyAgeAndRedownloadLink), Culture);
        public static string VideoHasAgeRestrictions => ResourceManager.GetString(nameof(VideoHasAgeRestrictions), Culture);
        public static string VideoHasBeenRemovedByUser => ResourceManager.GetString(nameof(VideoHasBeenRemovedByUser), Culture);
        public static string VideoMaybePartOfPlaylist => ResourceManager.GetString(nameof(VideoMaybePartOfPlaylist), Culture);
        public static string VideoNotAvailableInCountry => ResourceManager.GetString(nameof(VideoNotAvailableInCountry), Culture);
        public static string VideoRequiresVerification => ResourceManager.GetString(nameof(VideoRequiresVerification), Culture);
        public static string Weekly => ResourceManager.GetString(nameof(Weekly), Culture);
        /// <summary>
        /// Returned exactly as stored; no formatting is done here, so any placeholders in the text
        /// are left for the caller.
        /// </summary>
        public static string YourSubscriptionIsValidForDays => ResourceManager.GetString(nameof(YourSubscriptionIsValidForDays), Culture);
        /// <summary>
        /// After the first lookup for a culture has loaded its resource set, later reads are
        /// lookups in that cached set, not new loads.
        /// </summary>
        public static string YouTubeLoginIsRequired => ResourceManager.GetString(nameof(YouTubeLoginIsRequired), Culture);
    }
}
