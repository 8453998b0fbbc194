/*
 * Supplies DPI-dependent layout tweaks and cached layout values for the main form through a nested
 * adjuster, along with delegate types, the preference key enumeration and two message helpers.
 * AdjustOnDpiChange moves two controls, but only above 96 DPI and only for two program IDs. Get
 * returns a value chosen by an integer parameter and subtracts 8 pixels when no visual theme is
 * active. The static helpers take plain objects and cast them to Control or Font.
 */
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.VideoUtils;
using System.ComponentModel;
using System.Drawing;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.RockIdHelper;
using AlnoZa.TroubleShooter;
using TagAdapter;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region LayoutAdjusters

        private partial class DownloadWorker : LayoutAdjusterBase
        {
            /// <summary>
            /// Runs only when the form's horizontal DPI is above 96, so at exactly 96 the designed
            /// layout stays. The form is cast to LocalizableForm here and to Main below, so the
            /// adjuster must be attached to a Main.
            /// </summary>
            public override void AdjustOnDpiChange(string programName)
            {
                if (!(((LocalizableForm)form).dpiX > 96f))
                {
                    return;
                }

                // Only these two program IDs move anything: the combo box goes one pixel above
                // lowerPosition and the add button one pixel below savedLocation. For example,
                // lowerPosition (10, 50) gives (10, 49).
                if (Programs.GetProgramID(programName) == Programs.ID.FreeYouTubeToMP3ConverterClassic ||
                    Programs.GetProgramID(programName) == Programs.ID.FreeYouTubeToDVDConverter)
                {
                    SetControlLocation(((Main)form).presetComboBox,
                        new Point(lowerPosition.X, lowerPosition.Y - 1));
                    SetControlLocation(((Main)form).addButton,
                        new Point(savedLocation.X, savedLocation.Y + 1));
                }
            }

            /// <summary>
            /// Param 0 and 1 read specificFlags and param 2 reads a cached size. Any other value
            /// returns -1. Results come back boxed, so callers must cast them.
            /// </summary>
            public override object Get(int param)
            {
                switch (param)
                {
                    case 0:
                        return specificFlags[0];
                    case 1:
                        // IsThemeActive returns nonzero when a visual theme is on. Without a theme
                        // the stored value is reduced by 8, so 120 becomes 112. The cast assumes
                        // specificFlags[1] holds an int.
                        if (NativeMethods.IsThemeActive() != 0)
                        {
                            return specificFlags[1];
                        }
                        return (int)specificFlags[1] - 8;
                    case 2:
                        {
                            // The cache key is the current MaximizedModeMaxWidth as text, so each
                            // distinct value gets its own entry.
                            string key = Main.MaximizedModeMaxWidth.ToString();
                            if (!initialDimensionsWidth.ContainsKey(key))
                            {
                                // The first request for a key stores the form's height at that
                                // moment. Later calls reuse that figure even if the form has since
                                // been resized.
                                initialDimensionsWidth[key] = GetControlHeight(form);
                            }

                            // The same 8-pixel reduction as param 1 applies when no theme is
                            // active. It is computed on every call and never stored in the cache.
                            return initialDimensionsWidth[key] - (NativeMethods.IsThemeActive() != 0 ? 0 : 8);
                        }
                }
                return -1;
            }

            /// <summary>
            /// These helpers cast their arguments directly. A control or font argument of the wrong
            /// type raises InvalidCastException, and a null one raises NullReferenceException on
            /// member access.
            /// </summary>
            internal static int GetControlWidth(object control)
            {
                return ((Control)control).Width;
            }

            internal static object GetControlFont(object control)
            {
                return ((Control)control).Font;
            }

            internal static Point GetControlLocation(object control)
            {
                return ((Control)control).Location;
            }

            internal static void SetControlLeft(object control, int left)
            {
                ((Control)control).Left = left;
            }

            internal static object GetFontFamily(object font)
            {
                return ((Font)font).FontFamily;
            }

            internal static float GetFontSize(object font)
            {
                return ((Font)font).Size;
            }

            internal static FontStyle GetFontStyle(object font)
            {
                return ((Font)font).Style;
            }

            internal static void SetControlFont(object control, object font)
            {
                ((Control)control).Font = (Font)font;
            }

            internal static void SetControlLocation(object control, Point location)
            {
                ((Control)control).Location = location;
            }

            internal static object GetControlText(object control)
            {
                return ((Control)control).Text;
            }

            internal static void SetControlText(object control, object text)
            {
                ((Control)control).Text = (string)text;
            }

            internal static int GetControlHeight(object control)
            {
                return ((Control)control).Height;
            }
        }

        private delegate ActivationResult ActivationHandler(
            AlnoZa.SubscriptionMgr2.ActivationData data);
        private delegate void ActionHandler();
        private delegate void DliItemErrorHandler(
            DliItem it, string sError);
        private delegate void CompletionCallback();
        private delegate void SimpleCallback();
        private delegate void TagResultCallback(
            TagsInfo tagsInfo, int errId, DictHelper dict, bool silence);
        private delegate void AdsUrlHandler(AlnoZa.Utils.AdsHelper.CommonAdsUrl lnk, int delayInMs);
        /// <summary>
        /// Members are numbered from 0 in declaration order, so AddArtWork is 0 and AddToFFCtxMenu
        /// is 1. Inserting or reordering members changes the numeric value of every later member.
        /// </summary>
        public enum PreferenceKeys
        {
            AddArtWork = 0,
            AddToFFCtxMenu,
            AddToIECtxMenu,
            AskAboutItunesUnsupportedFiles,
            AskToPasteAddedUrls,
            AskToPastePlaylist,
            AudioOnlyOptimizedDetection,
            AutoDownload,
            AutoPasteUrl,
            AutoRedownloadFailedVideos,
            ConversionNeeded,
            ConversionTaskCount,
            ClearHistoryIndex,
            CreateFolderForPlaylist,
            ConversionAfterDownload,
            ConversionPriority,
            DateFormat,
            DontShow3rdPartyWarning,
            DownloadSubtitles,
            EnableAcceleratedDownload,
            EnableExtraDebugLogs,
            EnableTestLogs,
            EnumerateOutputFileNames,
            FIFOProcessing,
            FullDetection,
            HistoryFormHeight,
            HistoryFormLocation,
            IncludeAuthorName,
            IncludeResolutionStandard,
            MaxVideoCountForPlaylist,
            MinimizeToSystemTray,
            MoreYTPrograms,
            NameFormatOrder,
            NeedAccount,
            NicoVideoLogin,
            NicoVideoPasswd,
            NonVisualAccessSupport,
            NotifyAboutRunningAvg,
            NumberOfConnections,
            NumberOfConnectionsThroughProxy,
            OverrideExistingFiles,
            ParseDMPlaylists,
            PasteAddedUrls,
            PasteVideoAsPlaylist,
            PreferMP4,
            Reserved,
            ReverseEnumeration,
            ReplaceUmlauts,
            SaveDownloadList,
            SaveHistory,
            SaveCover,
            SeparateEnumeration,
            Show3DFormats,
            ShowPopularMenu,
            SkipDownloading,
            SlotsForContentDownload,
            SlotsForConversion,
            SlotsForInfoDownload,
            SimplifiedPlaylist,
            StartViewMode,
            LastClearHistoryTme,
            LimitDownloadTo3threads,
            LimitTitleSize,
            MaxTitleLength,
            UseYTTitle,
            CollectStatistics,
            CollectStatisticsExtMethod,
            DownloadMaxSpeed
        };   

        /// <summary>
        /// The message appears only when the download list holds at least one item and silent is
        /// false. With an empty list nothing is shown.
        /// </summary>
        private static void ShowAppliedMessage(Main l, bool silent)
        {
            if (l.downloadView.Items.Count > 0)
            {
                if (!silent)
                {
                    MessageBox.Show(l, Strings.DynUpdateApplied, Description.SuiteSettings);
                }
            }
        }
        #endregion

        #region Installation ...

        /// <summary>
        /// A return code of 2 skips the error box, and any other code shows it first. Either way
        /// the application exits, after any modal box is closed.
        /// </summary>
        private static void ShowExitPrompt(Main l, int retCode)
        {
            if (retCode != 2)
            {
                 MessageBox.Show(l, Strings.FfmpegNotResolved, Strings.Error);
            }

            Application.Exit();
        }

        #endregion
    }
}
