/*
 * Sets up the application's preference defaults and loads a handful of stored settings for the
 * partial Main form. InitPropertyDescriptors passes each preference key with a starting value to
 * the saver from GetPropsSaver. Along the way it reads some flags from path-style keys in propman
 * and writes them straight into the provider from GetProvider. It also derives category and preset
 * indices from the preset collections. LoadSettings reads slot counts, a detection option, the
 * connection count and the connection mode from propman into form state, and gates two of them on
 * m_bActivated. SelectedPreset unwraps whichever item type the preset combo box holds.
 */
using System;
using AlnoZa.AppFx;
using AlnoZa.Presets;
using AlnoZa.Utils;
using Downloads2;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region Private properties
        /// <summary>
        /// Returns the Preset behind the preset combo box's current selection, or null. It tries
        /// the two item types the box may hold, in order, and lets any exception from a failed
        /// attempt move it on to the next attempt or to the null result.
        /// </summary>
        private Preset SelectedPreset()
        {
            // With nothing selected the method skips both attempts and returns null.
            if (presetComboBox.SelectedItem != null)
            {
                // If the selected item is not a ComboBoxItem<Preset>, the as-cast yields null and
                // reading Value throws, which sends control to the catch and the second attempt.
                // If the cast succeeds but Value is null, null is returned at once and the second
                // form is never tried.
                try
                {
                    return (presetComboBox.SelectedItem as ComboBoxItem<Preset>).Value;
                }
                catch
                {
                    // Second form: the item wraps a custom list item whose Object may hold the
                    // preset.
                    try
                    {
                        // Here too a failed as-cast makes the Value access throw, and that lands
                        // in the empty catch. If Object exists but is not a Preset, the inner
                        // as-cast returns null without throwing.
                        return (presetComboBox.SelectedItem as ComboBoxItem<CustomListItem<CustomListItemRow>>).Value.Object as Preset;
                    }
                    catch
                    {
                    }
                }
            }
            // Reached when nothing is selected or when both unwrapping attempts threw.
            return null;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Sets the starting values for the application's preferences in one fixed sequence. It
        /// copies the app title into the provider first, then passes the plain options to the
        /// saver. Next it merges the flags read from propman path keys into the provider, and one
        /// of those flags decides the iTunes playlist default. Last come the login, preset and
        /// category indices, the file-naming options and the window defaults. Several values are
        /// taken from form state at call time: ContentSlots, ConnectionCount, the preset
        /// collections, GetSignatureFailed and GetAdsLoaded. What gets recorded therefore depends
        /// on what those hold when this method runs.
        /// </summary>
        private void InitPropertyDescriptors()
        {
            // Every addStorableValue call below goes through this one saver instance. The provider
            // values, by contrast, are written with GetProvider().set.
            IPropsSaveToHelper propSaveTo = GetPropsSaver();

            // The four flags are reset to false again before each read below, so nothing carries
            // over from one section to the next.
            bool bTagsEnabled = false;
            bool bEnableM3U = false;
            bool bForbidItunesOption = false;
            bool bNeedAccount = false;
            // nIndex and sKey are scratch variables. sKey is overwritten for each flag lookup and
            // nIndex holds the default category's position.
            int nIndex;
            string sKey;

            //AppTitle
            GetProvider().set(
                        AlnoZa.AppFxApi.Defs.PN.AppTitle.ToString(),
                        propman[App_Title_PN.ToString()]
            );

            #region Option extraction
            //DontShowSubscriptionExpired
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.DontShowSubscriptionExpiredMsg.ToString(),
                        false
            );
            //Auto Paste URL
            propSaveTo.addStorableValue(
                AlnoZa.AppFxApi.Defs.PN.AutoPasteUrl.ToString(),
                false
            );
            //AutoDownload
            propSaveTo.addStorableValue(
                        PreferenceKeys.AutoDownload.ToString(),
                        false
            );
            //AutoStart
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.AutoStart.ToString(),
                        false
            );
            //Output folder
            propSaveTo.addStorableValue(
                       AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(),
                       ""
            );
            //ShutDown
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.ShutDown.ToString(),
                        false
            );
            //Converte after download
            propSaveTo.addStorableValue(
                        PreferenceKeys.ConversionAfterDownload.ToString(),
                        false
            );
            //CheckForUpdatesIndex
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.CheckForUpdatesIndex.ToString(),
                        0
            );
            //StartViewMode
            propSaveTo.addStorableValue(
                        PreferenceKeys.StartViewMode.ToString(),
                        0
            );
            //Convertion priority (convertion during/ after download)
            propSaveTo.addStorableValue(
                        PreferenceKeys.ConversionPriority.ToString(),
                        1
            );
            //Filename format order
            propSaveTo.addStorableValue(
                        PreferenceKeys.NameFormatOrder.ToString(),
                        ""
            );
            //PreferMP4
            propSaveTo.addStorableValue(
                        PreferenceKeys.PreferMP4.ToString(),
                        true
            );
            //MaxVideoCountForPlaylist
            propSaveTo.addStorableValue(
                        PreferenceKeys.MaxVideoCountForPlaylist.ToString(),
                        DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST
            );
            //FullDetection
            propSaveTo.addStorableValue(
                        PreferenceKeys.FullDetection.ToString(),
                        false
            );
            //MaxTitleLength
            propSaveTo.addStorableValue(
                        PreferenceKeys.MaxTitleLength.ToString(),
                        DEFAULT_MAX_TITLE_SIZE
            );
            //LimitTitleSize
            propSaveTo.addStorableValue(
                        PreferenceKeys.LimitTitleSize.ToString(),
                        false
            );
            //FIFOProcessing
            propSaveTo.addStorableValue(
                        PreferenceKeys.FIFOProcessing.ToString(),
                        false
            );
            //MaximumDownloadSpeed
            propSaveTo.addStorableValue(
                        PreferenceKeys.DownloadMaxSpeed.ToString(),
                        0
                );
            //SaveOriginalFiles
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.SaveOriginalFiles.ToString(),
                        false
            );
            //OverrideExistingFiles
            propSaveTo.addStorableValue(
                        PreferenceKeys.OverrideExistingFiles.ToString(),
                        false
            );
            //AddArtWork
            propSaveTo.addStorableValue(
                        PreferenceKeys.AddArtWork.ToString(),
                        true
            );
            //NonVisualAccessSupport
            propSaveTo.addStorableValue(
                        PreferenceKeys.NonVisualAccessSupport.ToString(),
                        false
            );
            //Sound theme
            propSaveTo.addStorableValue(
                      AlnoZa.AppFxApi.Defs.PN.EnableSounds.ToString(),
                      true
            );
            //add to ie context menu
            propSaveTo.addStorableValue(
                        PreferenceKeys.AddToIECtxMenu.ToString(),
                        true
            );
            //AddToFirefoxContextMenu
            propSaveTo.addStorableValue(
                PreferenceKeys.AddToFFCtxMenu.ToString(),
                true
            );
            //save cover
            propSaveTo.addStorableValue(
                        PreferenceKeys.SaveCover.ToString(),
                        false
            );
            //SaveDownloadList
            propSaveTo.addStorableValue(
                        PreferenceKeys.SaveDownloadList.ToString(),
                        false
            );
            //SaveHistory
            propSaveTo.addStorableValue(
                        PreferenceKeys.SaveHistory.ToString(),
                        true
            );
            //ClearHistoryIndex
            propSaveTo.addStorableValue(
                        PreferenceKeys.ClearHistoryIndex.ToString(),
                        1
            );
            //LastClearHistoryTime
            propSaveTo.addStorableValue(
                        PreferenceKeys.LastClearHistoryTme.ToString(),
                        DateTime.Now.Ticks
                        );
            //Show3DFormats
            propSaveTo.addStorableValue(
                        PreferenceKeys.Show3DFormats.ToString(),
                        false
            );
            //NotifyAboutRunningAvg
            propSaveTo.addStorableValue(
                        PreferenceKeys.NotifyAboutRunningAvg.ToString(),
                        true
            );
            //SimplifiedPlaylist
            propSaveTo.addStorableValue(
                        PreferenceKeys.SimplifiedPlaylist.ToString(),
                        false
            );
            //EnableAcceleratedDownload
            propSaveTo.addStorableValue(
                        PreferenceKeys.EnableAcceleratedDownload.ToString(),
                        true
            );
            //Slots settings
            propSaveTo.addStorableValue(
                PreferenceKeys.SlotsForContentDownload.ToString(),
                ContentSlots
            );
            //LimitDownloadTo3threads
            propSaveTo.addStorableValue(
                        PreferenceKeys.LimitDownloadTo3threads.ToString(),
                        true
            );
            //Num connections
            propSaveTo.addStorableValue(
                PreferenceKeys.NumberOfConnections.ToString(),
                ConnectionCount
            );
            //NumberOfConnectionsThroughProxy
            propSaveTo.addStorableValue(
                        PreferenceKeys.NumberOfConnectionsThroughProxy.ToString(),
                        DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY
                );
            //Create folder for playlist
            propSaveTo.addStorableValue(
                            PreferenceKeys.CreateFolderForPlaylist.ToString(),
                            true
            );
            //Download subtitles
            propSaveTo.addStorableValue(
                        PreferenceKeys.DownloadSubtitles.ToString(),
                        false
            );
            //EnableExtraDebugLogs
            propSaveTo.addStorableValue(
                        PreferenceKeys.EnableExtraDebugLogs.ToString(),
                        0
            );
            //Ask about paste added urls
            propSaveTo.addStorableValue(
                        PreferenceKeys.AskToPastePlaylist.ToString(),
                        true
            );
            //Ask to paste addedUrls
            propSaveTo.addStorableValue(
                        PreferenceKeys.AskToPasteAddedUrls.ToString(),
                        true
            );
            //Paste added URLs
            propSaveTo.addStorableValue(
                            PreferenceKeys.PasteAddedUrls.ToString(),
                            false
            );
            //PasteVideoAsPlaylist
            propSaveTo.addStorableValue(
                        PreferenceKeys.PasteVideoAsPlaylist.ToString(),
                        false
            );
            //SkipDownloading
            propSaveTo.addStorableValue(
                        PreferenceKeys.SkipDownloading.ToString(),
                        false
            );
            //DontShowThirdPartyWarning
            propSaveTo.addStorableValue(
                        PreferenceKeys.DontShow3rdPartyWarning.ToString(),
                        false
            );
            //Poup menu needed
            propSaveTo.addStorableValue(
                PreferenceKeys.ShowPopularMenu.ToString(),
                true
            );
            //MinimizeToSystemTray
            propSaveTo.addStorableValue(
                PreferenceKeys.MinimizeToSystemTray.ToString(),
                false
            );
            //Auto numbering of tracks
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.AutoNumberTracks.ToString(),
                        true
            );
            //Auto completion of tags through internet
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.AutoCompleteTags.ToString(),
                        false
            );
            //Write current year to tags
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString(),
                        false
            );
            //DefaultComment
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.DefaultComment.ToString(),
                        DvsUrls.CompanyWwwRoot
            );
            //AddArtwork
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString(),
                        true
            );
            //UseYTTitle		maybe not configurabale
            propSaveTo.addStorableValue(
                PreferenceKeys.UseYTTitle.ToString(),
                true
            );
            //AskAboutItunesUnsupportedFiles
            propSaveTo.addStorableValue(
                        PreferenceKeys.AskAboutItunesUnsupportedFiles.ToString(),
                        true
            );
            //Auto redownload
            propSaveTo.addStorableValue(
                        PreferenceKeys.AutoRedownloadFailedVideos.ToString(),
                        true
            );
            #endregion
            #region Registry merging
            //ForbidItunesOption, stored due to limitation of 3.43 + later version of downloader
            bForbidItunesOption = false;
            // Builds the key from the string form of AppFxSubDirKey plus the Tags segment. The
            // flag read here is written to the provider and also decides the iTunes playlist
            // default further down, which is stored as its negation. If the flag is true, that
            // default is false.
            sKey = (string)AppFxSubDirKey + "\\Tags\\" + AlnoZa.AppFxApi.Defs.PN.ForbidITunesOption.ToString();
            // The ContainsKey test runs first, so a missing key is never read through the indexer.
            // The flag turns true only when the key exists and IsTrueValue accepts its value.
            // Otherwise it stays false.
            if (propman.ContainsKey(sKey) && FormattingFunctions.IsTrueValue(propman[sKey]))
                bForbidItunesOption = true;
            // The forbid flag goes straight into the provider with set, not through the saver like
            // the defaults above.
            GetProvider().set(
                        AlnoZa.AppFxApi.Defs.PN.ForbidITunesOption.ToString(),
                        bForbidItunesOption
            );

            //NeedAccount
            bNeedAccount = false;
            // This key repeats the SAppFxSubDir segment before and after SAppFxName and ends in
            // the Sites\Udemy-Extractor subpath. It has to match that layout exactly, or the
            // lookup misses and the flag stays false.
            sKey = SAppFxSubDir +
                   @"\" + SAppFxName + @"\" +
                   SAppFxSubDir + @"\" + @"Sites\Udemy-Extractor\" +
                   PreferenceKeys.NeedAccount.ToString();
            // As above, the flag turns true only when the key exists and its value counts as true.
            if (propman.ContainsKey(sKey) && FormattingFunctions.IsTrueValue(propman[sKey]))
                bNeedAccount = true;
            // NeedAccount is written to the provider every time this method runs, so a false
            // result also replaces any value set earlier.
            GetProvider().set(
                         PreferenceKeys.NeedAccount.ToString(),
                         bNeedAccount
            );

            //Create iTunes playlist[]
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.CreateITunesPlaylist.ToString(),
                        !bForbidItunesOption
            );

            //EnableM3UOption, stored due to limitation of 3.43 + later version of downloader
            bEnableM3U = false;
            // Uses the same AppFxSubDirKey prefix as the iTunes flag but with the Options segment.
            // The result only sets the provider value. The M3U playlist default below is a fixed
            // false.
            sKey = (string)AppFxSubDirKey + "\\Options\\" + AlnoZa.AppFxApi.Defs.PN.EnableM3UOption.ToString();
            // A missing or non-true entry leaves bEnableM3U false.
            if (propman.ContainsKey(sKey) && FormattingFunctions.IsTrueValue(propman[sKey]))
                bEnableM3U = true;
            // Stored through the provider in the same way as the other merged flags.
            GetProvider().set(
                        AlnoZa.AppFxApi.Defs.PN.EnableM3UOption.ToString(),
                        bEnableM3U
            );

            //Automatically create M3U playlist[]
            propSaveTo.addStorableValue(
                            AlnoZa.AppFxApi.Defs.PN.CreateM3UPlaylist.ToString(),
                            false
            );

            //TagsEditingEnabled
            bTagsEnabled = false;
            // Uses the same doubled sub-directory layout as the NeedAccount key, ending in Sites\
            // and the tags-editing key name.
            sKey = SAppFxSubDir +
                   @"\" + SAppFxName + @"\" +
                   SAppFxSubDir + @"\" + @"Sites\" +
                   AlnoZa.AppFxApi.Defs.PN.TagsEditingEnabled.ToString();
            // The tags-editing flag is true only when the key exists and its value passes
            // IsTrueValue.
            if (propman.ContainsKey(sKey) && FormattingFunctions.IsTrueValue(propman[sKey]))
                bTagsEnabled = true;
            // Last of the flags merged from propman. The rest of the method returns to saver
            // defaults.
            GetProvider().set(
                        AlnoZa.AppFxApi.Defs.PN.TagsEditingEnabled.ToString(),
                        bTagsEnabled
            );
            #endregion

            //NicoVideoLogin
            propSaveTo.addStorableValue(
                        PreferenceKeys.NicoVideoLogin.ToString(),
                        ""
            );
            //NicoVideoPasswd
            propSaveTo.addStorableValue(
                        PreferenceKeys.NicoVideoPasswd.ToString(),
                        ""
            );
            //LastCategoryIndex
            nIndex = presetCollection.Categories.IndexOf(presetCollection.DefaultCategory);
            // IndexOf returns -1 when the default category is not in Categories, and the
            // conditional turns that into 0. For example, a missing default category gives nIndex
            // = -1 and stores 0, while a default at position 2 stores 2.
            propSaveTo.addStorableValue(
                AlnoZa.AppFxApi.Defs.PN.LastCategoryIndex.ToString(),
                nIndex < 0 ? 0 : nIndex
            );
            //LastPresetIndex
            propSaveTo.addStorableValue(
                AlnoZa.AppFxApi.Defs.PN.LastPresetIndex.ToString(),
                presetCollection.DefaultPreset
            );
            //Desired Quality
            propSaveTo.addStorableValue(
                            AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString(),
                            presets.DefaultPreset
            );
            //DesiredVideoQuality
            if (GetProvider().containsKey(AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString()))
            {
                // Reads back the quality value that the provider now holds under this key. The
                // value is treated as an int.
                int nQualityTagsCount = GetProvider().get<int>(AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString());
                // A negative value is replaced with presets.DefaultPreset. Zero and positive
                // values are kept as they are.
                if (nQualityTagsCount < 0)
                    GetProvider().set(
                       AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString(),
                       presets.DefaultPreset
                    );
            }

            //IncludeDownloadDate
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.IncludeDownloadDate.ToString(),
                        false
            );
            //IncludeUploadDate
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.IncludeUploadDate.ToString(),
                        false
            );
            //IncludeAuthorName
            propSaveTo.addStorableValue(
                        PreferenceKeys.IncludeAuthorName.ToString(),
                        false
            );
            //IncludeResolutionStandard
            propSaveTo.addStorableValue(
                        PreferenceKeys.IncludeResolutionStandard.ToString(),
                        false
            );
            //EnumerateOutputFileNames
            propSaveTo.addStorableValue(
                  PreferenceKeys.EnumerateOutputFileNames.ToString(),
                  false
            );
            //Separate enumeration
            propSaveTo.addStorableValue(
                        PreferenceKeys.SeparateEnumeration.ToString(),
                        false
            );
            //DateFormat
            propSaveTo.addStorableValue(
                        PreferenceKeys.DateFormat.ToString(),
                        DEFAULT_DATE_FORMAT
            );
            //Reverse enumeration
            propSaveTo.addStorableValue(
                        PreferenceKeys.ReverseEnumeration.ToString(),
                        false
            );
            //ReplaceUmlauts
            propSaveTo.addStorableValue(
                        PreferenceKeys.ReplaceUmlauts.ToString(),
                        false
            );
            //IncludeOriginalFileName
            propSaveTo.addStorableValue(
                        AlnoZa.AppFxApi.Defs.PN.IncludeOriginalFileName.ToString(),
                        true
            );
            //Name prefix
            propSaveTo.addStorableValue(
                            AlnoZa.AppFxApi.Defs.PN.NamePrefix.ToString(),
                            ""
            );
            //Name postfix
            propSaveTo.addStorableValue(
                            AlnoZa.AppFxApi.Defs.PN.NamePostfix.ToString(),
                            ""
            );
            //SeparatorIndex
            propSaveTo.addStorableValue(
                AlnoZa.AppFxApi.Defs.PN.SeparatorIndex.ToString(),
                0
            );
            //FormSize
            propSaveTo.addStorableValue(
                AlnoZa.AppFxApi.Defs.PN.FormSize.ToString(),
                "800x540"
            );
            //HistoryFormHeight
            propSaveTo.addStorableValue(
                        PreferenceKeys.HistoryFormHeight.ToString(),
                        -1
            );
            //CollectStatisticsMethod
            propSaveTo.addStorableValue(
                        PreferenceKeys.CollectStatisticsExtMethod.ToString(),
                        GetSignatureFailed()
            );
            //CollectStatistics
            propSaveTo.addStorableValue(
                        PreferenceKeys.CollectStatistics.ToString(),
                        GetAdsLoaded()
            );
        }

        /// <summary>
        /// Reads slot counts, the audio-only detection option, the connection count and the
        /// connection mode from propman into form state. Every path key except the mode key uses
        /// the same layout: SAppFxSubDir, SAppFxName, SAppFxSubDir again, then Options and the key
        /// name. When m_bActivated is false, the stored content-slot and connection values are
        /// ignored. ContentSlots becomes 1 and ConnectionCount becomes DEFAULT_NR_OF_CONNECTIONS.
        /// InitPropertyDescriptors passes ContentSlots and ConnectionCount as starting values, so
        /// the order in which the two methods run changes what it records.
        /// </summary>
        private void LoadSettings()
        {
            // sKey and value are used only for the audio-only detection lookup.
            string sKey;
            string value;

            //Slot settings
            InfoSlots = FormattingFunctions.ConvertStringToInt(
                            propman.GetObject(
                                SAppFxSubDir + @"\" + SAppFxName + @"\" + SAppFxSubDir + @"\" + @"Options\" +
                                PreferenceKeys.SlotsForInfoDownload.ToString()) as string);

            // This uses a direct string cast rather than as, so the stored object must be a string
            // or null. Any other type throws InvalidCastException.
            ConversionSlots = FormattingFunctions.ConvertStringToInt(
                            (string)propman.GetObject(
                                SAppFxSubDir + @"\" + SAppFxName + @"\" + SAppFxSubDir + @"\" + @"Options\" +
                                PreferenceKeys.SlotsForConversion.ToString()));

            // Only an activated instance reads the stored content-slot count. Otherwise the count
            // is held at 1 whatever the stored value is.
            if (m_bActivated)
                ContentSlots = FormattingFunctions.ConvertStringToInt(
                                (string)propman.GetObject(
                                    SAppFxSubDir + @"\" + SAppFxName + @"\" + SAppFxSubDir + @"\" + @"Options\" +
                                    PreferenceKeys.SlotsForContentDownload.ToString()));
            else
                ContentSlots = 1;

            //Autodetection options
            GetProvider().set(PreferenceKeys.AudioOnlyOptimizedDetection.ToString(), false);
            // This key is also used for the ContainsKey test, so the provider value stays at the
            // false set just above unless the entry exists.
            sKey = SAppFxSubDir + @"\" + SAppFxName + @"\" + SAppFxSubDir + @"\" + @"Options\" +
                   PreferenceKeys.AudioOnlyOptimizedDetection.ToString();
            // When the entry is missing, the provider keeps the false written before this lookup.
            if (propman.ContainsKey(sKey))
            {
                // With as string, a stored object that is not a string becomes null before it
                // reaches IsTrueValue.
                value = propman.GetObject(sKey) as string;
                // Overwrites the false default with the parsed value from propman.
                GetProvider().set(
                             PreferenceKeys.AudioOnlyOptimizedDetection.ToString(),
                             FormattingFunctions.IsTrueValue(value)
                        );
            }

            //Number of connections
            if (m_bActivated)
                ConnectionCount = FormattingFunctions.ConvertStringToInt(
                                    (string)propman.GetObject(
                                        SAppFxSubDir + @"\" + SAppFxName + @"\" + SAppFxSubDir + @"\" + @"Options\" +
                                        PreferenceKeys.NumberOfConnections.ToString()));
            else
                ConnectionCount = DEFAULT_NR_OF_CONNECTIONS;

            // Unlike the other settings, MaxIndependentWorkMode is read as a bare key with no path
            // prefix. The integer is cast straight to ConnectionMode, and C# does not check that
            // it matches a defined member, so an out-of-range number is kept as is.
            CurrentMode = (ConnectionMode)FormattingFunctions.ConvertStringToInt(
                                (string)propman.GetObject("MaxIndependentWorkMode"));
        }
        #endregion
    }
}
