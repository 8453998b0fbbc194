using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;
using Defs = AlnoZa.AppFxApi.Defs;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        /// <summary>
        /// The file-name separators (the separator, then its display name). The position of an
        /// entry is what the SeparatorIndex setting stores.
        /// </summary>
        private static readonly IDictionary<string, string> DelimiterChoices = new Dictionary<string, string>();

        /// <summary>
        /// The template items of the author and download-date file-name parts.
        /// </summary>
        private ListViewItem AuthorSectionItem;
        private ListViewItem DownloadDateSectionItem;

        /// <summary>
        /// The colours of the lines around the file-name part list: its frame and its background.
        /// </summary>
        private Color ListFrameColor = Color.FromArgb(171, 173, 179);
        private Color ListBackColor = Color.FromArgb(226, 227, 234);

        /// <summary>
        /// True while an activation runs on its worker thread.
        /// </summary>
        private volatile bool activationInProgress;

        /// <summary>
        /// The language list position when the settings were loaded, which Cancel puts back.
        /// </summary>
        private int initialLanguageIndex;

        /// <summary>
        /// The designed top of the licence link, taken once before it is shifted.
        /// </summary>
        private int licenseLinkTop;

        /// <summary>
        /// The file-name parts ticked in the saved settings.
        /// </summary>
        private NameOptions Options
        {
            get { return new NameOptions(provider); }
        }

        private string GeneralSectionText() { return Strings.numberingListViewItem; }

        private string VideoSectionText() { return Strings.origYouTubeTitleListViewItem; }

        private string ThirdSectionText() { return Strings.downloadDateListViewItem; }

        private string SubtitleSectionText() { return Strings.uploadDateListViewItem; }

        private string FifthSectionText() { return Strings.authorListViewItem; }

        private string AboutSectionText() { return Strings.resolutionStandardListViewItem; }

        private string ShowTooltipsHint() { return Strings.UseCookiesTooltip; }

        private string FirstOutputFormatText() { return CommonData.BestQuality; }

        private string SecondOutputFormatText() { return CommonData.Standard; }

        private string ThirdOutputFormatText() { return CommonData.Advanced; }

        private string GetDaysLeftText() { return Strings.YourSubscriptionIsValidForDays; }

        private string GetActivatedText() { return CommonData.LicenseHasExpired; }

        private string GetBuySubscriptionText() { return CommonData.BuyJustFor_template; }

        private const int LayoutMargin = 12;
        private const int InputColumn = 250;
        private const int RowHeight = 28;

        /// <summary>
        /// OptionsForm.resx is not in the project, so the texts and places its resources held are
        /// set here. Each page lists its rows top-down: a control alone, or a caption and the
        /// input beside it. The code moves some inputs sideways afterwards (PositionFormControls,
        /// LayoutOptionControls) and fills the texts that depend on the settings.
        /// </summary>
        private void ApplyLayout()
        {
            SuspendLayout();
            Text = "Options";
            ClientSize = new Size(620, 520);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            mainTabControl.SetBounds(8, 8, 604, 462);
            Put(saveButton, "OK", 420, 484);
            Put(okButton, "Cancel", 516, 484);
            saveButton.Width = okButton.Width = 88;
            Put(hintLabel, "", LayoutMargin, 489);
            hintLabel.Width = 230;
            Put(helpLink, "Help", 250, 489);
            Put(PrimaryIconButton, "A new version is available", 380, 4);
            PrimaryIconButton.BringToFront();

            aboutPage.Text = "Premium";
            shortcutsPage.Text = "General";
            folderTab.Text = "Output";
            pluginsPage.Text = "File name";
            advancedPage.Text = "Tags";
            networkPage.Text = "Advanced";
            generalPage.Text = "Proxy";
            logTab.Text = "Accounts";

            int top = LayoutMargin;
            top = Row(top, donateLabel, "The program is not activated.");
            top = Row(top, licenseLink, "Buy a subscription");
            donateLabel.Width = licenseLink.Width = 570;
            top = Row(top, copyrightLabel, "Activation key:", activationKeyTextBox);
            Put(activateButton, "Activate", InputColumn + 210, top - RowHeight - 2);
            optionsPanel.SetBounds(0, top, 596, 6 * RowHeight);
            Put(bannerPicture, "", 440, 4);
            bannerPicture.Size = new Size(140, 60);
            int panelTop = 4;
            panelTop = Row(panelTop, idleTimeLabel, "Check for updates:", idleTimeComboBox);
            panelTop = Row(panelTop, betaChannelCheck, "Accelerated download");
            panelTop = Row(panelTop, RetryCountLabel, "Connections:", accelerationConnectionsUpDown, 70);
            panelTop = Row(panelTop, accelerateEncodingCheckBox, "Accelerate video encoding");
            Put(encoderStatusPicture, "", InputColumn + 210, panelTop - RowHeight);
            encoderStatusPicture.Size = new Size(16, 16);
            panelTop = Row(panelTop, accelerationHelpLink, "How to speed up conversion");
            Row(panelTop, hostLabel, "These options are part of the premium version.");
            Row(top + optionsPanel.Height + 8, shutdownDelayLabel, "Maximum download speed, KB/s (0 = no limit):", LimitUpDown, 90);

            top = LayoutMargin;
            top = Row(top, numLockCheck, "Shut down the computer when all downloads are finished");
            top = Row(top, winModifierCheck, "Ask before adding a whole playlist from a link");
            top = Row(top, shiftModifierCheck, "Ask before adding links pasted into the program");
            top = Row(top, ctrlModifierCheck, "Warn about files iTunes does not support");
            top = Row(top, ipv6Check, "Read Dailymotion playlists");
            top = Row(top, nightOnlyCheck, "Convert the files after all downloads are finished");
            top = Row(top, shutdownAfterCheck, "Convert at low priority");
            top = Row(top, globalHotkeyCheck, "Detect all video formats (slower)");
            top = Row(top, scheduleEnabledCheck, "Minimize to the system tray");
            top = Row(top, altModifierCheck, "Play sounds");
            top = Row(top, closeToTrayCheck, "Use 3 connections while AVG antivirus runs");
            top = Row(top, ConcurrencyLabel, "Most videos read from a playlist:", delayUpDown, 90);
            top = Row(top, mediaKeysCheck, "Add to the browsers' context menu:");
            Put(KeepSourceCheck, "Internet Explorer", 2 * LayoutMargin, top);
            Put(AutoStartCheck, "Firefox", InputColumn, top);

            top = LayoutMargin;
            top = Row(top, fontSizeLabel, "Save the files to:", folderTextBox, 240);
            Put(applyButton, "Browse", InputColumn + 250, top - RowHeight - 2);
            applyButton.Width = 90;
            resetMenuItem.Text = "Default folder";
            top = Row(top, iconSizeLabel, "Output format:", OutputFormatCombo);
            top = Row(top, opacityLabel, "Video quality:", AdvancedPresetCombo, 320);
            top = Row(top, darkModeCheck, "Convert to video");
            top = Row(top, roundedCornersCheck, "Keep the original files after conversion");
            top = Row(top, thirdOptionCheckBox, "Overwrite existing files");
            top = Row(top, fourthOptionCheckBox, "Skip videos that are already downloaded");
            top = Row(top, holidayCheck, "Create a folder for each playlist");
            top = Row(top, largeIconsCheck, "Create an iTunes playlist");
            top = Row(top, idleOnlyCheck, "Download subtitles");
            top = Row(top, wakeOnScheduleCheck, "Save the video covers");
            top = Row(top, animationsCheck, "Create an M3U playlist");
            Row(top, UseProxyCheck, "Limit the title length to:", BufferSizeUpDown, 70);

            top = Row(LayoutMargin, pluginListLabel, "Parts of the file name, in order (tick the ones to use):");
            itemsListView.SetBounds(LayoutMargin, top, 300, 140);
            nameColumn.Width = 276;
            Put(TertiaryIconButton, "Up", itemsListView.Right + 8, top);
            Put(SecondaryIconButton, "Down", itemsListView.Right + 8, top + 30);
            HintLabel.Size = FooterLabel.Size = new Size(itemsListView.Width, 1);
            DescriptionLabel.Size = dividerLabel.Size = new Size(1, itemsListView.Height);
            top += itemsListView.Height + 10;
            top = Row(top, pluginPathLabel, "Text before the name:", pluginPathBox);
            top = Row(top, intervalLabel, "Text after the name:", pluginUrlBox);
            top = Row(top, languageLabel, "Separator:", PresetCombo);
            top = Row(top, proxyProtocolLabel, "Date format:", DateFormatCombo);
            top = Row(top, pluginOptionCheck, "Number each playlist separately");
            top = Row(top, firstOptionCheckBox, "Number in reverse order");
            top = Row(top, pluginEnabledCheck, "Replace umlauts (\u00e4 becomes ae)");
            Row(top, updateLabel, "Example:");
            channelLabel.SetBounds(updateLabel.Right + 2, top + 3, 460, 18);
            themeLabel.Visible = false;

            top = LayoutMargin;
            top = Row(top, sleepCheck, "Number the tracks automatically");
            top = Row(top, notifyCheck, "Use the video title as the track title");
            top = Row(top, keepHistoryCheck, "Complete the tags automatically");
            top = Row(top, compressCheck, "Write the current year to the tags");
            top = Row(top, cacheEnabledCheck, "Add the cover to the file");
            Row(top, cacheFolderLabel, "Comment:", cacheFolderBox, 300);

            top = LayoutMargin;
            top = Row(top, startupCheck, "Paste links from the clipboard automatically");
            top = Row(top, trayIconCheck, "Start downloading automatically");
            top = Row(top, scheduleRepeatCheck, "Download failed videos again automatically");
            top = Row(top, resumeCheck, "Download in the order the videos were added");
            top = Row(top, useAuthCheck, "Keep the download history");
            top = Row(top, ProxyTypeLabel, "Clear the history:", ProxyTypeCombo);
            top = Row(top, enableProxyCheck, "Show 3D formats");
            top = Row(top, minimizeToTrayCheck, "Simple playlist window");
            top = Row(top, autoConnectCheck, "Support screen readers");
            top = Row(top, proxyHostLabel, "Language:", LanguageCombo);
            top = Row(top, enableLoggingCheckBox, "Write a log");
            top = Row(top, logLevelLabel, "Log level:", logLevelComboBox);
            Put(addRuleButton, "Open the logs folder", LayoutMargin, top);
            Put(ConfirmButton, "Send a log report", 200, top);
            Put(CancelButton, "Open Discord", 396, top);
            foreach (Control unused in new Control[] { dnsCacheCheck, debugModeCheck, testProxyButton, proxyPortLabel, userLabel, passwordLabel })
                unused.Visible = false;

            top = Row(LayoutMargin, languageComboBox, "");
            languageComboBox.Width = 200;
            top = Row(top, speedLabel, "Address:", valueTextBox);
            top = Row(top, noteLabel, "Port:", filterTextBox, 70);
            top = Row(top, sizeLabel, "User name:", nameTextBox);
            top = Row(top, pathLabel, "Password:", pathTextBox);
            pathTextBox.UseSystemPasswordChar = true;
            top = Row(top, TimeoutLabel, "Connections through the proxy:", TimeoutUpDown, 70);
            top = Row(top, websiteLink, "Guides on the web site");
            Put(resetNetworkButton, "About DRM-protected videos", LayoutMargin, top);

            top = Row(LayoutMargin, scheduleDayLabel, "Site:", cookieSiteBox);
            top = Row(top, scheduleStartLabel, "Login:", logTextBox);
            top = Row(top, scheduleEndLabel, "Password:", scheduleStartBox);
            scheduleStartBox.UseSystemPasswordChar = true;
            Row(top, ShowTooltipsCheck, "Use the browser's cookies:", cookiePolicyBox);
            ResumeLayout(false);
        }

        /// <summary>
        /// Puts a row at top: control (with text) at the margin and, when given, input beside it in
        /// the input column. Returns the top of the next row.
        /// </summary>
        private int Row(int top, Control control, string text, Control input = null, int inputWidth = 200)
        {
            Put(control, text, LayoutMargin, input != null && !(control is CheckBox) ? top + 3 : top);
            if (input != null)
                input.SetBounds(Math.Max(InputColumn, control.Right + 8), top, inputWidth, input.Height);
            return top + RowHeight;
        }

        /// <summary>
        /// Gives control its text and a size that fits it, at x, top. A check box keeps fitting its
        /// text when the code changes it.
        /// </summary>
        private static void Put(Control control, string text, int x, int top)
        {
            control.Text = text;
            control.AutoSize = control is CheckBox;
            Size size = TextRenderer.MeasureText(text, control.Font);
            bool button = control is ButtonBase && !(control is CheckBox);
            int extra = control is CheckBox ? 24 : button ? 24 : 4;
            control.SetBounds(x, top, size.Width + extra, button ? 25 : Math.Max(size.Height + 2, 20));
        }

        /// <summary>
        /// The settings that say which parts go into a downloaded file's name.
        /// </summary>
        private class NameOptions
        {
            private readonly PropsProvider provider;

            public NameOptions(PropsProvider provider)
            {
                this.provider = provider;
            }

            public bool DownloadsFilenameNumbering { get { return provider.getBool(Main.PreferenceKeys.EnumerateOutputFileNames.ToString()); } }
            public bool DownloadsFilenameTitle { get { return provider.getBool(Defs.PN.IncludeOriginalFileName.ToString()); } }
            public bool DownloadsFilenameDownloadDate { get { return provider.getBool(Defs.PN.IncludeDownloadDate.ToString()); } }
            public bool DownloadsFilenameUploadDate { get { return provider.getBool(Defs.PN.IncludeUploadDate.ToString()); } }
            public bool DownloadsFilenameAuthor { get { return provider.getBool(Main.PreferenceKeys.IncludeAuthorName.ToString()); } }
            public bool DownloadsFilenameResolutionStandard { get { return provider.getBool(Main.PreferenceKeys.IncludeResolutionStandard.ToString()); } }
        }
    }

    /// <summary>
    /// The designer resources of a form whose .resx is not in the project: where the form's
    /// resources are missing nothing is applied and objects come back null, and the form sets its
    /// texts and places itself.
    /// </summary>
    internal sealed class DesignerResources : ComponentResourceManager
    {
        public DesignerResources(Type type)
            : base(type)
        {
        }

        public override void ApplyResources(object value, string objectName, CultureInfo culture)
        {
            try
            {
                base.ApplyResources(value, objectName, culture);
            }
            catch (MissingManifestResourceException)
            {
            }
        }

        public override object GetObject(string name)
        {
            try
            {
                return base.GetObject(name);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }
    }
}
