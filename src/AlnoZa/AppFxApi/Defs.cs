namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// Names shared by the program and its extenders: the actions sent to an extender (ACT), the
    /// property names stored in the settings (PN, CommonPN) and a few fixed texts. Parts 001, 002
    /// and 003 call some actions and properties by different names; such names are given one
    /// value, so a name sent by the program reaches the case that handles it under the other name.
    /// </summary>
    public static class Defs
    {
        /// <summary>Name of the main form's download list control.</summary>
        public const string DOWNLOADER_MANAGER = "downloadView";

        public const string MSG_TAGS_CAPTION = "Tags";
        public const string MSG_RECOGNITION_UNAVAILABLE = "The online track recognition service is unavailable. Please try again later.";
        public const string MSG_RECOGNITION_FAILED = "The track could not be recognized.";

        /// <summary>Menu texts of the popular list; {0} is the site or channel title.</summary>
        public const string NAME_LATEST_CATEGORY = "Latest from {0}";
        public const string NAME_FUNNY_CATEGORY = "Latest funny from {0}";

        /// <summary>
        /// Actions an extender performs. obj1/obj2 of DoAction carry the payload noted here.
        /// </summary>
        public enum ACT
        {
            /// <summary>The preset collection is given (obj1): the extender adds its controls.</summary>
            ModifyForm = 0,
            OnPresetChanged = ModifyForm,
            SET_PRESETS = ModifyForm,
            SetPresetList = ModifyForm,

            /// <summary>The selected size changed (obj1, a float); the preset list may be locked.</summary>
            UpdateSize = 1,
            DISPLAY_FREE_SPACE = UpdateSize,
            Converting = UpdateSize,

            /// <summary>All items are done: the output files (obj1) and the preset (obj2).</summary>
            OnAllItemsComplete = 2,
            CONVERT_FILES = OnAllItemsComplete,

            /// <summary>The main action button was pressed.</summary>
            OnMainAction = 3,
            INVOKE_VIDEO_CONVERSION = OnMainAction,

            /// <summary>The user interface language changed.</summary>
            OnCultureChanged = 4,
            ResetPreset = OnCultureChanged,

            /// <summary>The main form was shown.</summary>
            OnShown = 5,
            SET_CONVERT_BUTTON_TEXT = OnShown,

            LicKeyDlg = 6,
            SetCurrentPreset = 7,
            OpenMediaFileContextMenu = 8,
            Empty = 9,
            HideMainformContextMenu = 10
        }

        /// <summary>
        /// Property names; each name's ToString() is the key in the settings.
        /// </summary>
        public enum PN
        {
            AccelerateEncoding,
            AddArtwork,
            AppCurLang,
            AppId,
            AppPath,
            AppTitle,
            AppTitleWithVersion,
            AutoCompleteTags,
            AutoNumberTracks,
            AutoPasteUrl,
            AutoStart,
            CheckForUpdatesIndex,
            CheckUpdateResult,
            CreateITunesPlaylist,
            CreateM3UPlaylist,
            DefaultComment,
            DesiredVideoQuality,
            DontShowSubscriptionExpiredMsg,
            EnableM3UOption,
            EnableSounds,
            ExpiryDate,
            ForbidAccelerateEncodingOption,
            ForbidITunesOption,
            FormSize,
            IncludeDownloadDate,
            IncludeOriginalFileName,
            IncludeUploadDate,
            IsActivated,
            LogLevel,
            Logger,
            NamePostfix,
            NamePrefix,
            ProgramTerminatedUnexpectedly,
            ProxyAddress,
            ProxyPassword,
            ProxyPort,
            ProxyUserName,
            RecentlyActivated,
            SaveOriginalFiles,
            SeparatorIndex,
            ShutDown,
            SystemProxyAddress,
            SystemProxyPassword,
            SystemProxyPort,
            SystemProxyUserName,
            TagsEditingEnabled,
            TranscoderAvailability,
            TranscoderAvailableType,
            WriteCurrentYearToTags,

            // The DVD extender's own settings.
            DVD_MEDIA_SIZE,
            DVDVIDEO_MODE,
            DVDVIDEO_KEEP_CONVERTED_VIDEO,
            BURNER_GENERATE_ISO,

            /// <summary>The folder the files are written to; the DVD extender's temp folder.</summary>
            OutputFolder,
            DVDVIDEO_TEMP_FOLDER = OutputFolder,

            /// <summary>Whether the user cancelled the extender's settings dialog.</summary>
            Cancel,
            BURNER_SETUP_CANCELED = Cancel,

            /// <summary>Category and preset last selected in the preset lists.</summary>
            LastCategoryIndex,
            PN_SEL_CATEGORY_INDEX = LastCategoryIndex,
            LastPresetIndex,
            PN_SEL_PRESET_INDEX = LastPresetIndex
        }

        /// <summary>Property names shared by all programs of the suite.</summary>
        public enum CommonPN
        {
            UseProxy,
            UseCookies,
            CookiePolicy
        }
    }
}
