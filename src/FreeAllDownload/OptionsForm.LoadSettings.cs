/*
 * Copies stored preferences from `provider` into the option form's controls and adjusts their
 * enabled state, visibility and layout to match. The work runs in six try blocks in a fixed order,
 * and each catch logs a lookup string plus the exception message and moves on. A failure therefore
 * skips only the rest of its own block, and later blocks still run. Some preferences gate other
 * controls: activation gates update checks and accelerated download, and feature flags can hide
 * the M3U option or remove the tags page. The name-format list's ItemChecked handler is detached
 * while its items are set from stored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using System.Windows.Forms;
using Defs = AlnoZa.AppFxApi.Defs;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    /// <summary>
    /// Options Form
    /// </summary>
	public partial class OptionsForm : OptionsFormBase
	{
        /// <summary>
        /// Reads each preference by turning a key enum member into a string with ToString and
        /// passing it to `provider`, then assigns the result to one control. Derived states, such
        /// as a check box that depends on two preferences, are computed here from the values just
        /// loaded.
        /// </summary>
        protected override void DoSetControlValues()
        {
            // The guard skips the string lookup when debug logging is off, unlike the closing
            // Debug call at the end of the method.
            if (logWriter.IsDebugEnabled)
            {
                logWriter.Debug(StringTable.Get(49308));
            }

            try
            {
                // These two fill calls come first in the block, so an exception in either skips
                // every check box assignment below in this try.
                FillOutputFormats();

                FillAdvancedVideoPresets();

                autoPasteCheck.Checked = provider.getBool(Defs.PN.AutoPasteUrl.ToString());
                retryFailedCheck.Checked = provider.getBool(Main.PreferenceKeys.AutoRedownloadFailedVideos.ToString());
                askToPastePlaylistCheck.Checked = provider.getBool(Main.PreferenceKeys.AskToPastePlaylist.ToString());
                askToPasteAddedUrlsCheck.Checked = provider.getBool(Main.PreferenceKeys.AskToPasteAddedUrls.ToString());
                askAboutITunesCheck.Checked = provider.getBool(Main.PreferenceKeys.AskAboutItunesUnsupportedFiles.ToString());
                shutDownCheck.Checked = provider.getBool(Defs.PN.ShutDown.ToString());
                autoDownloadCheck.Checked = provider.getBool(Main.PreferenceKeys.AutoDownload.ToString());
                saveHistoryCheck.Checked = provider.getBool(Main.PreferenceKeys.SaveHistory.ToString());
                screenReaderCheck.Checked = provider.getBool(Main.PreferenceKeys.NonVisualAccessSupport.ToString());
                skipDownloadingCheck.Checked = provider.getBool(Main.PreferenceKeys.SkipDownloading.ToString());
                parseDMPlaylistsCheck.Checked = provider.getBool(Main.PreferenceKeys.ParseDMPlaylists.ToString());
                convertAfterDownloadCheck.Checked = provider.getBool(Main.PreferenceKeys.ConversionAfterDownload.ToString());
                useCookiesCheck.Checked = provider.get<bool>(Defs.CommonPN.UseCookies.ToString(), false);
                fullDetectionCheck.Checked = provider.get<bool>(Main.PreferenceKeys.FullDetection.ToString(), false);
                minimizeToTrayCheck.Checked = provider.get<bool>(Main.PreferenceKeys.MinimizeToSystemTray.ToString(), false);
                show3DFormatsCheck.Checked = provider.getBool(Main.PreferenceKeys.Show3DFormats.ToString());
                convertCheck.Checked = provider.getBool(Main.PreferenceKeys.PreferMP4.ToString());
                saveCoverCheck.Checked = provider.getBool(Main.PreferenceKeys.SaveCover.ToString());
                downloadSubtitlesCheck.Checked = provider.getBool(Main.PreferenceKeys.DownloadSubtitles.ToString());
                enableSoundsCheck.Checked = provider.getBool(Defs.PN.EnableSounds.ToString());
                simplePlaylistCheck.Checked = provider.getBool(Main.PreferenceKeys.SimplifiedPlaylist.ToString());

                // When not activated, the stored update-check index is ignored: the combo shows
                // index 0 and is disabled. For example, activated with a stored 2 gives index 2
                // and an enabled combo.
                bool isActivated = provider.get<bool>(Defs.PN.IsActivated.ToString(), false);
                updateCheckCombo.SelectedIndex = isActivated ? provider.getInt(Defs.PN.CheckForUpdatesIndex.ToString()) : 0;
                updateCheckCombo.Enabled = isActivated;

                // NumericUpDown.Value is decimal, so the int preference is wrapped in a decimal. A
                // value outside the control's Minimum..Maximum throws ArgumentOutOfRangeException,
                // which is caught below and skips the rest of this block.
                accelerationConnectionsUpDown.Value = new decimal(provider.get<int>(Main.PreferenceKeys.NumberOfConnections.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS));
                proxyConnectionsUpDown.Value = new decimal(provider.get<int>(Main.PreferenceKeys.NumberOfConnectionsThroughProxy.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY));
                maxPlaylistVideosUpDown.Value = new decimal(provider.getInt(Main.PreferenceKeys.MaxVideoCountForPlaylist.ToString()));
                // The priority is stored as an int, and only the value 1 checks the box. For
                // example, 0 or 2 both leave it unchecked.
                lowPriorityConversionCheck.Checked = provider.getInt(Main.PreferenceKeys.ConversionPriority.ToString()) == 1;

                // 0 is passed as the fallback for the speed limit, and the int is converted
                // implicitly to the decimal Value.
                LimitUpDown.Value = provider.get<int>(Main.PreferenceKeys.DownloadMaxSpeed.ToString(), 0);

                ieMenuCheck.Checked = provider.getBool(Main.PreferenceKeys.AddToIECtxMenu.ToString());
                firefoxMenuCheck.Checked = provider.getBool(Main.PreferenceKeys.AddToFFCtxMenu.ToString());
                // There is no key of its own for this box: it is checked when either browser menu
                // entry is stored as on.
                browserMenuCheck.Checked = ieMenuCheck.Checked || firefoxMenuCheck.Checked;

                limitTitleCheck.Checked = provider.getBool(Main.PreferenceKeys.LimitTitleSize.ToString());
                // The length is loaded even when limiting is off, so it is kept while the up-down
                // is disabled.
                maxTitleLengthUpDown.Value = new decimal(provider.get<int>(Main.PreferenceKeys.MaxTitleLength.ToString(), Main.DEFAULT_MAX_TITLE_SIZE));
                maxTitleLengthUpDown.Enabled = limitTitleCheck.Checked;

                fifoOrderCheck.Checked = provider.getBool(Main.PreferenceKeys.FIFOProcessing.ToString());

                // The forbid flag wins over the stored choice, forcing the box unchecked and
                // disabled.
                if (provider.get<bool>(Defs.PN.ForbidITunesOption.ToString()))
                {
                    iTunesPlaylistCheck.Checked = false;
                    iTunesPlaylistCheck.Enabled = false;
                }
                else
                {
                    iTunesPlaylistCheck.Checked = provider.getBool(Defs.PN.CreateITunesPlaylist.ToString());
                }

                // When the M3U option is off, the box is hidden, and the title-limit row moves up
                // into its slot.
                if (provider.get<bool>(Defs.PN.EnableM3UOption.ToString()))
                {
                    m3uPlaylistCheck.Checked = provider.getBool(Defs.PN.CreateM3UPlaylist.ToString());
                }
                else
                {
                    m3uPlaylistCheck.Checked = false;
                    m3uPlaylistCheck.Enabled = false;
                    m3uPlaylistCheck.Visible = false;
                    limitTitleCheck.Top = m3uPlaylistCheck.Top;
                    // The up-down sits 3 pixels above its check box's Top, so the two controls
                    // line up on the same row.
                    maxTitleLengthUpDown.Top = limitTitleCheck.Top - 3;
                    // This puts the box 10 pixels below the bottom of downloadSubtitlesCheck. For example,
                    // with Top 200 and Height 17 it lands at Top 227.
                    saveCoverCheck.Top = downloadSubtitlesCheck.Top + downloadSubtitlesCheck.Height + 10;
                }

                limitTo3ThreadsCheck.Checked = provider.getBool(Main.PreferenceKeys.LimitDownloadTo3threads.ToString());

                // Both the stored preference and activation must be true. For example, a stored
                // true while not activated gives an unchecked, disabled box.
                acceleratedDownloadCheck.Checked = provider.get<bool>(Main.PreferenceKeys.EnableAcceleratedDownload.ToString(), false) && provider.get<bool>(Defs.PN.IsActivated.ToString(), false);
                acceleratedDownloadCheck.Enabled = provider.get<bool>(Defs.PN.IsActivated.ToString(), false);
            }
            catch (System.Exception exc)
            {
                // Only the message is logged, not the stack trace.
                logWriter.Error(StringTable.Get(49352) + exc.Message);
            }

            try
            {
                saveOriginalFilesCheck.Checked = provider.getBool(Defs.PN.SaveOriginalFiles.ToString());
                overwriteFilesCheck.Checked = provider.getBool(Main.PreferenceKeys.OverrideExistingFiles.ToString());
                // The folder string goes to SetFolderText as stored, with no check here.
                SetFolderText(provider.getString(Defs.PN.OutputFolder.ToString()));
                createPlaylistFolderCheck.Checked = provider.getBool(Main.PreferenceKeys.CreateFolderForPlaylist.ToString());
            }
            catch (System.Exception exc)
            {
                logWriter.Error(StringTable.Get(49436) + exc.Message);
            }

            try
            {
                // An out-of-range stored index falls back to 0. For example, a stored 5 with 3
                // items selects 0.
                int index = provider.get<int>(Defs.CommonPN.UseProxy.ToString(), 0);
                proxyModeCombo.SelectedIndex = index >= 0 && index < proxyModeCombo.Items.Count ? index : 0;

                // A missing key gives 1, but a stored value outside the item range still falls
                // back to 0, not 1.
                index = provider.get<int>(Main.PreferenceKeys.ClearHistoryIndex.ToString(), 1);
                clearHistoryCombo.SelectedIndex = index >= 0 && index < clearHistoryCombo.Items.Count ? index : 0;

                proxyAddressTextBox.Text = provider.getString(Defs.PN.ProxyAddress.ToString());
                proxyPortTextBox.Text = provider.getString(Defs.PN.ProxyPort.ToString());
                proxyUserTextBox.Text = provider.getString(Defs.PN.ProxyUserName.ToString());
                // The stored value is passed to ecdc.make along with its own key name and false,
                // and the result fills the password box.
                string password = ecdc.make(provider.getString(Defs.PN.ProxyPassword.ToString()), Defs.PN.ProxyPassword.ToString(), false);
                proxyPasswordTextBox.Text = password;
                // This is called after the mode combo and all four proxy fields are filled, so it
                // sees the loaded values.
                UpdateProxyFields();

                prefixTextBox.Text = provider.getString(Defs.PN.NamePrefix.ToString());
                suffixTextBox.Text = provider.getString(Defs.PN.NamePostfix.ToString());

                // The handler is detached so that setting item.Checked in the loop below does not
                // fire OnItemChecked. It is reattached after the loop.
                itemsListView.ItemChecked -= new ItemCheckedEventHandler(OnItemChecked);
                // The stored order string is applied before the loop, so the loop walks the items
                // in their applied order.
                ApplyNameFormat(provider.getString(Main.PreferenceKeys.NameFormatOrder.ToString()));
                foreach (ListViewItem item in itemsListView.Items)
                {
                    // Each item's Tag is cast to NamePart. Tags matching no case are left
                    // unchanged.
                    switch ((NamePart)item.Tag)
                    {
                        // Each case sets both the list item and its paired section item from the
                        // same preference key.
                        case NamePart.Numbering:
                            item.Checked = provider.getBool(Main.PreferenceKeys.EnumerateOutputFileNames.ToString());
                            GeneralSectionItem.Checked = provider.getBool(Main.PreferenceKeys.EnumerateOutputFileNames.ToString());
                            break;
                        case NamePart.Title:
                            item.Checked = provider.getBool(Defs.PN.IncludeOriginalFileName.ToString());
                            VideoSectionItem.Checked = provider.getBool(Defs.PN.IncludeOriginalFileName.ToString());
                            break;
                        case NamePart.DownloadDate:
                            item.Checked = provider.getBool(Defs.PN.IncludeDownloadDate.ToString());
                            DownloadDateSectionItem.Checked = provider.getBool(Defs.PN.IncludeDownloadDate.ToString());
                            break;
                        case NamePart.UploadDate:
                            item.Checked = provider.getBool(Defs.PN.IncludeUploadDate.ToString());
                            SubtitleSectionItem.Checked = provider.getBool(Defs.PN.IncludeUploadDate.ToString());
                            break;
                        case NamePart.Author:
                            item.Checked = provider.getBool(Main.PreferenceKeys.IncludeAuthorName.ToString());
                            AuthorSectionItem.Checked = provider.getBool(Main.PreferenceKeys.IncludeAuthorName.ToString());
                            break;
                        case NamePart.ResolutionStandard:
                            item.Checked = provider.getBool(Main.PreferenceKeys.IncludeResolutionStandard.ToString());
                            AboutSectionItem.Checked = provider.getBool(Main.PreferenceKeys.IncludeResolutionStandard.ToString());
                            break;
                    }
                }
                itemsListView.ItemChecked += new ItemCheckedEventHandler(OnItemChecked);
                // This runs after the handler is reattached, once every item's checked state is
                // final.
                UpdateOriginalNameLabel();

                separateEnumerationCheck.Checked = provider.getBool(Main.PreferenceKeys.SeparateEnumeration.ToString());
                // Both enumeration options stay usable only while numbering is on, but their
                // checked states are loaded either way.
                separateEnumerationCheck.Enabled = provider.getBool(Main.PreferenceKeys.EnumerateOutputFileNames.ToString());
                reverseEnumerationCheck.Enabled = provider.getBool(Main.PreferenceKeys.EnumerateOutputFileNames.ToString());
                reverseEnumerationCheck.Checked = provider.getBool(Main.PreferenceKeys.ReverseEnumeration.ToString());
                replaceUmlautsCheck.Checked = provider.getBool(Main.PreferenceKeys.ReplaceUmlauts.ToString());

                int separatorIndex = provider.getInt(Defs.PN.SeparatorIndex.ToString());
                // An out-of-range index selects 0 if the combo has items, or -1 (no selection) if
                // it is empty. For example, a stored 4 with 3 items gives 0.
                separatorCombo.SelectedIndex = separatorIndex >= 0 && separatorIndex < separatorCombo.Items.Count
                    ? separatorIndex
                    : separatorCombo.Items.Count > 0 ? 0 : -1;

                // This reuses the `password` variable with the same ecdc.make pattern, keyed by
                // this preference's own name.
                password = ecdc.make(provider.getString(Main.PreferenceKeys.NicoVideoPasswd.ToString()), Main.PreferenceKeys.NicoVideoPasswd.ToString(), false);
                accountPasswordTextBox.Text = password;
                accountLoginTextBox.Text = provider.getString(Main.PreferenceKeys.NicoVideoLogin.ToString());
            }
            catch (System.Exception exc)
            {
                logWriter.Error(StringTable.Get(49520) + exc.Message);
            }

            try
            {
                // This records whatever the language combo shows at this point; this method does
                // not set it from `provider`.
                initialLanguageIndex = LanguageCombo.SelectedIndex;
                ApplyUpdateAvailability();
                InitializeLinkLabels();
                InitializeOptionControls();
                RefreshLabelLayout();
            }
            catch (System.Exception exc)
            {
                logWriter.Error(StringTable.Get(49604) + exc.Message);
            }

            try
            {
                // `savedLogLevel` is the fallback. Any level of 0 or below leaves logging
                // unchecked.
                int logLevel = provider.get<int>(Defs.PN.LogLevel.ToString(), savedLogLevel);
                enableLoggingCheckBox.Checked = logLevel > 0;
                // The toggle handler is called directly with null event args, before the level is
                // selected from the combo.
                OnLoggingToggled(this, null);
                // GetComboIndexByLogLevel maps the stored level to a combo position.
                logLevelComboBox.SelectedIndex = GetComboIndexByLogLevel(logLevel);
            }
            catch (System.Exception exc)
            {
                logWriter.Error(StringTable.Get(49688) + exc.Message);
            }

            try
            {
                // When tag editing is on, tag fields are loaded. When it is off, the tags page is
                // removed instead.
                if (provider.getBool(Defs.PN.TagsEditingEnabled.ToString()))
                {
                    autoNumberTracksCheck.Checked = provider.getBool(Defs.PN.AutoNumberTracks.ToString());
                    useTitleCheck.Checked = provider.getBool(Main.PreferenceKeys.UseYTTitle.ToString());
                    autoCompleteTagsCheck.Checked = provider.getBool(Defs.PN.AutoCompleteTags.ToString());
                    currentYearCheck.Checked = provider.getBool(Defs.PN.WriteCurrentYearToTags.ToString());
                    commentTextBox.Text = provider.getString(Defs.PN.DefaultComment.ToString());
                    addArtworkCheck.Checked = provider.getBool(Defs.PN.AddArtwork.ToString());
                }
                else if (tagsPage != null && mainTabControl.TabPages.Contains(tagsPage))
                {
                    mainTabControl.TabPages.Remove(tagsPage);
                    // Nulling the field makes the guard above false on later calls, so removal is
                    // attempted at most once.
                    tagsPage = null;
                }

                // This runs whichever tags branch was taken, but it is skipped if loading a tag
                // field throws.
                InitializeAccelerationOptions();
            }
            catch (System.Exception exc)
            {
                logWriter.Error(StringTable.Get(49772) + exc.Message);
            }

            // This closing Debug call has no IsDebugEnabled guard, so its string lookup always
            // happens.
            logWriter.Debug(StringTable.Get(49856));
        }
	}
}
