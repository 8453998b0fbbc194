/*
 * Copies the options dialog's control values into the preference store `provider`, mostly as one
 * `provider.set` call per control keyed by the enum name's string. RememberControlValues writes
 * the simple values first and then hands proxy fields to SaveProxySettings. It then builds the
 * file-name part order from the list view and converts the logging and cookie choices to stored
 * numbers through helper methods. Some groups are written only under a condition: the account
 * fields depend on the selected cookie site, and the tag fields depend on a stored flag.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.DialogForms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	public partial class OptionsForm : AlnoZa.DialogForms.OptionsFormBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void RememberControlValues()
		{
			provider.set(Defs.PN.OutputFolder.ToString(), folderTextBox.Text);
			provider.set(Defs.PN.AutoPasteUrl.ToString(), autoPasteCheck.Checked);
			provider.set(Main.PreferenceKeys.AskToPastePlaylist.ToString(), askToPastePlaylistCheck.Checked);
			provider.set(Main.PreferenceKeys.AskToPasteAddedUrls.ToString(), askToPasteAddedUrlsCheck.Checked);
			provider.set(Main.PreferenceKeys.AskAboutItunesUnsupportedFiles.ToString(), askAboutITunesCheck.Checked);
			provider.set(Main.PreferenceKeys.FullDetection.ToString(), fullDetectionCheck.Checked);
			provider.set(Defs.PN.ShutDown.ToString(), shutDownCheck.Checked);
			provider.set(Main.PreferenceKeys.AutoDownload.ToString(), autoDownloadCheck.Checked);
			provider.set(Main.PreferenceKeys.ConversionAfterDownload.ToString(), convertAfterDownloadCheck.Checked);
			// Combo boxes are stored by raw SelectedIndex, so -1 is written when nothing is
			// selected, and the stored numbers stay tied to the order of the combo items.
			provider.set(Main.PreferenceKeys.ClearHistoryIndex.ToString(), clearHistoryCombo.SelectedIndex);
			provider.set(Main.PreferenceKeys.NonVisualAccessSupport.ToString(), screenReaderCheck.Checked);
			provider.set(Main.PreferenceKeys.SaveCover.ToString(), saveCoverCheck.Checked);
			provider.set(Defs.PN.SaveOriginalFiles.ToString(), saveOriginalFilesCheck.Checked);
			provider.set(Main.PreferenceKeys.OverrideExistingFiles.ToString(), overwriteFilesCheck.Checked);
			provider.set(Main.PreferenceKeys.SaveHistory.ToString(), saveHistoryCheck.Checked);
			provider.set(Defs.PN.DesiredVideoQuality.ToString(), videoQualityCombo.SelectedIndex);
			provider.set(Main.PreferenceKeys.MinimizeToSystemTray.ToString(), minimizeToTrayCheck.Checked);
			provider.set(Main.PreferenceKeys.AutoRedownloadFailedVideos.ToString(), retryFailedCheck.Checked);
			provider.set(Main.PreferenceKeys.CreateFolderForPlaylist.ToString(), createPlaylistFolderCheck.Checked);
			provider.set(Main.PreferenceKeys.DownloadSubtitles.ToString(), downloadSubtitlesCheck.Checked);
			provider.set(Defs.PN.CheckForUpdatesIndex.ToString(), updateCheckCombo.SelectedIndex);
			// The checkbox becomes an integer level here: 1 when checked, 0 when not.
			provider.set(Main.PreferenceKeys.ConversionPriority.ToString(), lowPriorityConversionCheck.Checked ? 1 : 0);
			// A stored level of 2 or more is never overwritten from the dialog; for example, 2
			// stays 2 whether the box is checked or not. Levels 0 and 1 follow the checkbox.
			if (provider.get<int>(Main.PreferenceKeys.EnableExtraDebugLogs.ToString(), 0) < 2)
				provider.set(Main.PreferenceKeys.EnableExtraDebugLogs.ToString(), enableLoggingCheckBox.Checked ? 1 : 0);
			provider.set(Defs.PN.CreateITunesPlaylist.ToString(), iTunesPlaylistCheck.Checked);
			provider.set(Defs.PN.CreateM3UPlaylist.ToString(), m3uPlaylistCheck.Checked);
			provider.set(Defs.PN.EnableSounds.ToString(), enableSoundsCheck.Checked);
			provider.set(Main.PreferenceKeys.Show3DFormats.ToString(), show3DFormatsCheck.Checked);
			provider.set(Defs.CommonPN.UseCookies.ToString(), useCookiesCheck.Checked);
			provider.set(Defs.PN.AccelerateEncoding.ToString(), accelerateEncodingCheckBox.Checked);
			provider.set(Main.PreferenceKeys.EnableAcceleratedDownload.ToString(), acceleratedDownloadCheck.Checked);
			provider.set(Main.PreferenceKeys.SkipDownloading.ToString(), skipDownloadingCheck.Checked);
			provider.set(Main.PreferenceKeys.SimplifiedPlaylist.ToString(), simplePlaylistCheck.Checked);
			// NumericUpDown.Value is a decimal; the int cast drops any fractional part before it
			// is stored.
			provider.set(Main.PreferenceKeys.NumberOfConnections.ToString(), (int)accelerationConnectionsUpDown.Value);
			provider.set(Main.PreferenceKeys.DownloadMaxSpeed.ToString(), (int)LimitUpDown.Value);
			provider.set(Main.PreferenceKeys.NumberOfConnectionsThroughProxy.ToString(), (int)proxyConnectionsUpDown.Value);
			provider.set(Main.PreferenceKeys.MaxVideoCountForPlaylist.ToString(), (int)maxPlaylistVideosUpDown.Value);
			provider.set(Programs.RVN.ShowInBrowserCtxMenu.ToString(), browserMenuCheck.Checked);
			provider.set(Main.PreferenceKeys.AddToIECtxMenu.ToString(), ieMenuCheck.Checked);
			provider.set(Main.PreferenceKeys.AddToFFCtxMenu.ToString(), firefoxMenuCheck.Checked);
			provider.set(Main.PreferenceKeys.PreferMP4.ToString(), convertCheck.Checked);
			provider.set(Main.PreferenceKeys.LimitTitleSize.ToString(), limitTitleCheck.Checked);
			provider.set(Main.PreferenceKeys.MaxTitleLength.ToString(), (int)maxTitleLengthUpDown.Value);
			provider.set(Main.PreferenceKeys.FIFOProcessing.ToString(), fifoOrderCheck.Checked);
			// Proxy fields go through their own step because that step can change the proxy combo
			// and port text before storing them.
			SaveProxySettings();

			// The result of ecdc.make is computed from the text box whatever site is selected, but
			// it is stored only in the branch below.
			var encryptedNicoVideoPassword = ecdc.make(accountPasswordTextBox.Text,
														Main.PreferenceKeys.NicoVideoPasswd.ToString(), true);
			// The account login and password are saved only while NicoVideo is the selected cookie
			// site; for any other site, the stored values for these keys are left unchanged.
			if (cookieSiteBox.SelectedItem as string == VideoSite.NicoVideo.ToString())
			{
				provider.set(Main.PreferenceKeys.NicoVideoPasswd.ToString(), encryptedNicoVideoPassword);
				provider.set(Main.PreferenceKeys.NicoVideoLogin.ToString(), accountLoginTextBox.Text);
			}

			provider.set(Defs.PN.SeparatorIndex.ToString(), separatorCombo.SelectedIndex);
			provider.set(Defs.PN.NamePrefix.ToString(), prefixTextBox.Text);
			provider.set(Defs.PN.NamePostfix.ToString(), suffixTextBox.Text);
			provider.set(Main.PreferenceKeys.LimitDownloadTo3threads.ToString(), limitTo3ThreadsCheck.Checked);

			// Builds the order string from the integer Tag of each list item, in list order, and
			// puts the StringTable entry between neighbours. For example, tags 3, 1 and 5 give
			// "3", separator, "1", separator, "5".
			string maskOrder = "";
			foreach (ListViewItem item in itemsListView.Items)
			{
				// Items with no Tag add nothing to the order string.
				if (item.Tag != null)
					maskOrder = maskOrder + (!string.IsNullOrEmpty(maskOrder) ? StringTable.StringTable.GetString(50226) : "") + (int)item.Tag;

				// Each name part's Checked state goes to its own include key; parts not listed in
				// the switch only affect the order string.
				var namePart = (NamePart)item.Tag;
				switch (namePart)
				{
				case NamePart.ResolutionStandard:
					provider.set(Main.PreferenceKeys.IncludeResolutionStandard.ToString(), item.Checked);
					break;
				case NamePart.Author:
					provider.set(Main.PreferenceKeys.IncludeAuthorName.ToString(), item.Checked);
					break;
				case NamePart.Title:
					provider.set(Defs.PN.IncludeOriginalFileName.ToString(), item.Checked);
					break;
				case NamePart.UploadDate:
					provider.set(Defs.PN.IncludeUploadDate.ToString(), item.Checked);
					break;
				case NamePart.Numbering:
					provider.set(Main.PreferenceKeys.EnumerateOutputFileNames.ToString(), item.Checked);
					break;
				case NamePart.DownloadDate:
					provider.set(Defs.PN.IncludeDownloadDate.ToString(), item.Checked);
					break;
				}
			}
			provider.set(Main.PreferenceKeys.NameFormatOrder.ToString(), maskOrder);

			provider.set(Main.PreferenceKeys.SeparateEnumeration.ToString(), separateEnumerationCheck.Checked);
			provider.set(Main.PreferenceKeys.ReverseEnumeration.ToString(), reverseEnumerationCheck.Checked);
			// The cast gives null when no date format is selected.
			provider.set(Main.PreferenceKeys.DateFormat.ToString(), (string)DateFormatCombo.SelectedItem);
			provider.set(Main.PreferenceKeys.ReplaceUmlauts.ToString(), replaceUmlautsCheck.Checked);

			// Logging unchecked always stores level 0; otherwise the level comes from the
			// log-level combo.
			int num = enableLoggingCheckBox.Checked ? this.GetLogLevelFromCombo() : 0;
			provider.set(Defs.PN.LogLevel.ToString(), num);

			// Tag options are written only when tag editing is enabled in the store, so otherwise
			// their earlier stored values remain.
			if (provider.getBool(Defs.PN.TagsEditingEnabled.ToString()))
			{
				provider.set(Defs.PN.AutoNumberTracks.ToString(), autoNumberTracksCheck.Checked);
				provider.set(Defs.PN.AutoCompleteTags.ToString(), autoCompleteTagsCheck.Checked);
				provider.set(Defs.PN.WriteCurrentYearToTags.ToString(), currentYearCheck.Checked);
				provider.set(Defs.PN.DefaultComment.ToString(), commentTextBox.Text);
				provider.set(Defs.PN.AddArtwork.ToString(), addArtworkCheck.Checked);
				provider.set(Main.PreferenceKeys.UseYTTitle.ToString(), useTitleCheck.Checked);
			}

			provider.set(Main.PreferenceKeys.ParseDMPlaylists.ToString(), parseDMPlaylistsCheck.Checked);
			int value =
				this.GetCookiePolicy();
			provider.set(Defs.CommonPN.CookiePolicy.ToString(), value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetCookiePolicy()
		{
			// Maps the combo position to the stored policy code; the codes are not in index order.
			// Index 1 stores 100, and index 2 stores 1. Any other index, including -1 for no
			// selection, stores 0.
			switch (cookiePolicyBox.SelectedIndex)
			{
			case 0:
				return 0;
			case 1:
				return 100;
			case 2:
				return 1;
			case 3:
				return 2;
			case 4:
				return 3;
			case 5:
				return 4;
			default:
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveProxySettings()
		{
			// Mode 2 with an address that fails validation falls back to mode 0. This runs before
			// the port check, so a rejected address never gets a default port filled in.
			if (proxyModeCombo.SelectedIndex == 2 && !FormattingFunctions.IsProxyNameValid(proxyAddressTextBox.Text))
				proxyModeCombo.SelectedIndex = 0;

			// An empty port in mode 2 is replaced with the default proxy port, and the replacement
			// also shows in the text box.
			if (proxyModeCombo.SelectedIndex == 2 && string.IsNullOrEmpty(proxyPortTextBox.Text))
				proxyPortTextBox.Text = WebDefs.kDefaultProxyPort.ToString();

			// The proxy mode is stored as the combo index after the corrections above.
			provider.set(Defs.CommonPN.UseProxy.ToString(), proxyModeCombo.SelectedIndex);

			// One value from ecdc.make is written under both the proxy and system-proxy password
			// keys, and the same user name goes to both user keys.
			string encryptedPassword = ecdc.make(proxyPasswordTextBox.Text, Defs.PN.ProxyPassword.ToString(), true);
			provider.set(Defs.PN.ProxyAddress.ToString(), proxyAddressTextBox.Text);
			provider.set(Defs.PN.ProxyPort.ToString(), proxyPortTextBox.Text);
			provider.set(Defs.PN.ProxyUserName.ToString(), proxyUserTextBox.Text);
			provider.set(Defs.PN.ProxyPassword.ToString(), encryptedPassword);
			provider.set(Defs.PN.SystemProxyUserName.ToString(), proxyUserTextBox.Text);
			provider.set(Defs.PN.SystemProxyPassword.ToString(), encryptedPassword);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnFormClosedByCancel()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetSeparatorChar(int index)
		{
			// Walks the separators in enumeration order, so the stored SeparatorIndex picks the key at
			// that position; index 0 gives the first key.
			int current = 0;
			foreach (KeyValuePair<string, string> pair in DelimiterChoices)
			{
				if (current++ == index)
					return pair.Key;
			}
			// An index that is negative or not below the number of separators returns null.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyUpdateAvailability()
		{
			// If no result is stored, it defaults to VersionIsUpToDate, so the new-version button
			// stays hidden until an available update has been recorded.
			UpdateCheckResult result = provider.get<UpdateCheckResult>(Defs.PN.CheckUpdateResult.ToString(), UpdateCheckResult.VersionIsUpToDate);
			newVersionButton.Visible = result == UpdateCheckResult.UpdateIsAvailable;
		}
	}
}
