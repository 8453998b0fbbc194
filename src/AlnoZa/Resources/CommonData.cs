/*
 * Gives typed access to shared texts in embedded resources. Each property looks up its text by its
 * own name through a single ResourceManager, in the culture set in Culture. The manager is created
 * on first use.
 */
using System.Globalization;
using System.Resources;

namespace AlnoZa.Resources
{
    /// <summary>
    /// Texts shared by the programs of the suite.
    /// The texts are in CommonData.resx beside this file, embedded as AlnoZa.Resources.CommonData.resources.
    /// </summary>
    public static class CommonData
    {
        /// <summary>
        /// Created on the first read of ResourceManager and reused afterwards.
        /// </summary>
        static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            // The base name given here must stay equal to ResourseBaseFilename and to the embedded
            // resource name, or no texts are found.
            get { return resourceManager ?? (resourceManager = new ResourceManager("AlnoZa.Resources.CommonData", typeof(CommonData).Assembly)); }
        }

        /// <summary>The culture the texts are read in; null for the thread's UI culture.</summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>Base name of these resources, for a ResourceManager of their own.</summary>
        public const string ResourseBaseFilename = "AlnoZa.Resources.CommonData";

        /// <summary>
        /// nameof makes the property name the resource key, so renaming a property changes the key
        /// it looks up. GetString returns null for a key that is not in the resources, and it is
        /// case-sensitive by default.
        /// </summary>
        public static string AccelerateVideoEncodingWithFmtString => ResourceManager.GetString(nameof(AccelerateVideoEncodingWithFmtString), Culture);
        public static string Advanced => ResourceManager.GetString(nameof(Advanced), Culture);
        public static string ANewVersionIsAvailable => ResourceManager.GetString(nameof(ANewVersionIsAvailable), Culture);
        public static string BeAbleSetTagsAfterDownloadComplete => ResourceManager.GetString(nameof(BeAbleSetTagsAfterDownloadComplete), Culture);
        public static string BestQuality => ResourceManager.GetString(nameof(BestQuality), Culture);
        /// <summary>
        /// The underscore and the lower-case part belong to the key, just like the rest of the
        /// name.
        /// </summary>
        public static string BuyJustFor_template => ResourceManager.GetString(nameof(BuyJustFor_template), Culture);
        public static string CantFindTags => ResourceManager.GetString(nameof(CantFindTags), Culture);
        public static string CheckForUpdatesAutomatically => ResourceManager.GetString(nameof(CheckForUpdatesAutomatically), Culture);
        public static string CheckForUpdatesOnceAMonth => ResourceManager.GetString(nameof(CheckForUpdatesOnceAMonth), Culture);
        public static string Confirm => ResourceManager.GetString(nameof(Confirm), Culture);
        public static string ConnectionError => ResourceManager.GetString(nameof(ConnectionError), Culture);
        public static string ConversionCompleteSuccessful => ResourceManager.GetString(nameof(ConversionCompleteSuccessful), Culture);
        public static string ConversionError => ResourceManager.GetString(nameof(ConversionError), Culture);
        public static string CopyLinkPasteHere => ResourceManager.GetString(nameof(CopyLinkPasteHere), Culture);
        public static string CreateDVD => ResourceManager.GetString(nameof(CreateDVD), Culture);
        public static string DirectoryNotWritable => ResourceManager.GetString(nameof(DirectoryNotWritable), Culture);
        public static string DontAskAgain => ResourceManager.GetString(nameof(DontAskAgain), Culture);
        /// <summary>
        /// A key of its own, separate from DontAskAgain, so the two texts can differ.
        /// </summary>
        public static string DontAskAgain_EnableInOptions => ResourceManager.GetString(nameof(DontAskAgain_EnableInOptions), Culture);
        public static string DownloadItNow => ResourceManager.GetString(nameof(DownloadItNow), Culture);
        /// <summary>
        /// Dvd, DvdDl and DVDVideoCreation are looked up by their exact case.
        /// </summary>
        public static string Dvd => ResourceManager.GetString(nameof(Dvd), Culture);
        public static string DvdDl => ResourceManager.GetString(nameof(DvdDl), Culture);
        public static string DVDVideoCreation => ResourceManager.GetString(nameof(DVDVideoCreation), Culture);
        public static string Information => ResourceManager.GetString(nameof(Information), Culture);
        public static string InternetExplorerHasToBeClosed => ResourceManager.GetString(nameof(InternetExplorerHasToBeClosed), Culture);
        public static string LicenseHasExpired => ResourceManager.GetString(nameof(LicenseHasExpired), Culture);
        public static string ManualProxy => ResourceManager.GetString(nameof(ManualProxy), Culture);
        public static string NoProxy => ResourceManager.GetString(nameof(NoProxy), Culture);
        public static string OccupiedSpace => ResourceManager.GetString(nameof(OccupiedSpace), Culture);
        /// <summary>
        /// Short texts such as this one are looked up the same way as the rest.
        /// </summary>
        public static string Of => ResourceManager.GetString(nameof(Of), Culture);
        public static string PlayDownloadedAudioFile => ResourceManager.GetString(nameof(PlayDownloadedAudioFile), Culture);
        public static string PlayDownloadedVideo => ResourceManager.GetString(nameof(PlayDownloadedVideo), Culture);
        public static string Playlist => ResourceManager.GetString(nameof(Playlist), Culture);
        public static string PremiumMembership => ResourceManager.GetString(nameof(PremiumMembership), Culture);
        public static string RegistrationIsComplete => ResourceManager.GetString(nameof(RegistrationIsComplete), Culture);
        public static string RegLimitExceeded => ResourceManager.GetString(nameof(RegLimitExceeded), Culture);
        public static string Standard => ResourceManager.GetString(nameof(Standard), Culture);
        public static string SystemError => ResourceManager.GetString(nameof(SystemError), Culture);
        public static string SystemProxy => ResourceManager.GetString(nameof(SystemProxy), Culture);
        public static string ThereIsNewVersion => ResourceManager.GetString(nameof(ThereIsNewVersion), Culture);
        public static string UpdateCheckFailed => ResourceManager.GetString(nameof(UpdateCheckFailed), Culture);
        public static string VersionIsUpToDate => ResourceManager.GetString(nameof(VersionIsUpToDate), Culture);
        public static string Video => ResourceManager.GetString(nameof(Video), Culture);
        public static string VideoAlreadyInList => ResourceManager.GetString(nameof(VideoAlreadyInList), Culture);
        public static string Videos => ResourceManager.GetString(nameof(Videos), Culture);
        public static string Warning => ResourceManager.GetString(nameof(Warning), Culture);
        /// <summary>
        /// Any new text follows the same pattern: a property whose name equals the key of a text in
        /// the resources.
        /// </summary>
        public static string WrongActivationKey => ResourceManager.GetString(nameof(WrongActivationKey), Culture);
    }
}
