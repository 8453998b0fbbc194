/*
 * Lays out the options dialog in code. ApplyLayout sets the form's size, the tab captions and
 * every control's text and bounds, stacking rows page by page through Row, which places a caption
 * with Put and an optional input in a shared column. Put sizes each control to its measured text,
 * so widths follow the font and the wording. The Options property reads the file-name flags from
 * the settings provider each time it is used. DesignerResources lets generated initialization code
 * call ApplyResources and GetObject without throwing when the type has no manifest resources.
 */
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
            // Builds a new NameOptions on every read, and that object keeps only the provider, so
            // each flag comes from the settings at the moment its property is read and is never
            // cached.
            get { return new NameOptions(provider); }
        }

        /// <summary>
        /// These helpers fetch their string from Strings or CommonData at the time of the call
        /// instead of keeping it in a field.
        /// </summary>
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

        /// <summary>
        /// Pixel distance from a page's left edge to the first column, and the top of each page's
        /// first row.
        /// </summary>
        private const int LayoutMargin = 12;
        /// <summary>
        /// Left edge of the input column; Row moves an input further right only when its caption
        /// ends past this point.
        /// </summary>
        private const int InputColumn = 250;
        /// <summary>
        /// Vertical step between rows: every Row call returns its top plus this value.
        /// </summary>
        private const int RowHeight = 28;

        /// <summary>
        /// OptionsForm.resx is not in the project, so the texts and places its resources held are
        /// set here. Each page lists its rows top-down: a control alone, or a caption and the
        /// input beside it. The code moves some inputs sideways afterwards (PositionFormControls,
        /// LayoutOptionControls) and fills the texts that depend on the settings.
        /// </summary>
        private void ApplyLayout()
        {
            // Layout stays suspended while the many SetBounds calls below run; ResumeLayout(false)
            // at the end resumes it without forcing an immediate pass.
            SuspendLayout();
            Text = "Options";
            ClientSize = new Size(620, 520);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            // Leaves 8 pixels on each side (8 + 604 + 8 = 620) and ends at y 470, above the button
            // row at 484.
            mainTabControl.SetBounds(8, 8, 604, 462);
            Put(okButton, "OK", 420, 484);
            Put(cancelButton, "Cancel", 516, 484);
            // Set after Put because Put sizes buttons to their text; with 88 each, OK runs from
            // 420 to 508 and Cancel from 516 to 604.
            okButton.Width = cancelButton.Width = 88;
            // Put measures empty text as zero width, so the width is set on the next line; the
            // label ends at 242, before the help link at 250.
            Put(appTitleLabel, "", LayoutMargin, 489);
            appTitleLabel.Width = 230;
            Put(helpLink, "Help", 250, 489);
            Put(newVersionButton, "A new version is available", 380, 4);
            // The button sits at y 4, over the top of the tab control, and BringToFront keeps it
            // above the tab control in z-order.
            newVersionButton.BringToFront();

            premiumPage.Text = "Premium";
            generalPage.Text = "General";
            folderTab.Text = "Output";
            fileNamePage.Text = "File name";
            tagsPage.Text = "Tags";
            advancedPage.Text = "Advanced";
            proxyPage.Text = "Proxy";
            accountsPage.Text = "Accounts";

            // Each page restarts at the margin because every page has its own coordinates.
            int top = LayoutMargin;
            top = Row(top, activationStatusLabel, "The program is not activated.");
            top = Row(top, licenseLink, "Buy a subscription");
            activationStatusLabel.Width = licenseLink.Width = 570;
            top = Row(top, activationKeyLabel, "Activation key:", activationKeyTextBox);
            // Row has already returned the next row's top, so top - RowHeight - 2 puts the button
            // on the key row, 2 pixels above the text box; x 460 clears the 200-wide box starting
            // at 250.
            Put(activateButton, "Activate", InputColumn + 210, top - RowHeight - 2);
            // The panel starts at the next row and is six rows (168 pixels) tall, matching the six
            // rows below, which count from the panel's own top through panelTop.
            optionsPanel.SetBounds(0, top, 596, 6 * RowHeight);
            Put(gpuLogoPicture, "", 440, 4);
            // Put gave the picture a size measured from empty text, so its real size is set here.
            gpuLogoPicture.Size = new Size(140, 60);
            int panelTop = 4;
            panelTop = Row(panelTop, updateCheckLabel, "Check for updates:", updateCheckCombo);
            panelTop = Row(panelTop, acceleratedDownloadCheck, "Accelerated download");
            panelTop = Row(panelTop, connectionsLabel, "Connections:", accelerationConnectionsUpDown, 70);
            panelTop = Row(panelTop, accelerateEncodingCheckBox, "Accelerate video encoding");
            // panelTop - RowHeight is the top of the row just placed, so the icon sits on the
            // encoding check box's row.
            Put(encoderStatusPicture, "", InputColumn + 210, panelTop - RowHeight);
            encoderStatusPicture.Size = new Size(16, 16);
            panelTop = Row(panelTop, accelerationHelpLink, "How to speed up conversion");
            Row(panelTop, premiumNoteLabel, "These options are part of the premium version.");
            // The speed row goes below the panel: the panel's top plus its height plus an 8-pixel
            // gap.
            Row(top + optionsPanel.Height + 8, maxSpeedLabel, "Maximum download speed, KB/s (0 = no limit):", LimitUpDown, 90);

            top = LayoutMargin;
            top = Row(top, shutDownCheck, "Shut down the computer when all downloads are finished");
            top = Row(top, askToPastePlaylistCheck, "Ask before adding a whole playlist from a link");
            top = Row(top, askToPasteAddedUrlsCheck, "Ask before adding links pasted into the program");
            top = Row(top, askAboutITunesCheck, "Warn about files iTunes does not support");
            top = Row(top, parseDMPlaylistsCheck, "Read Dailymotion playlists");
            top = Row(top, convertAfterDownloadCheck, "Convert the files after all downloads are finished");
            top = Row(top, lowPriorityConversionCheck, "Convert at low priority");
            top = Row(top, fullDetectionCheck, "Detect all video formats (slower)");
            top = Row(top, minimizeToTrayCheck, "Minimize to the system tray");
            top = Row(top, enableSoundsCheck, "Play sounds");
            top = Row(top, limitTo3ThreadsCheck, "Use 3 connections while AVG antivirus runs");
            top = Row(top, maxPlaylistVideosLabel, "Most videos read from a playlist:", maxPlaylistVideosUpDown, 90);
            top = Row(top, browserMenuCheck, "Add to the browsers' context menu:");
            // Indented by twice the margin so the two browser boxes sit on one row under the check
            // box above them.
            Put(ieMenuCheck, "Internet Explorer", 2 * LayoutMargin, top);
            Put(firefoxMenuCheck, "Firefox", InputColumn, top);

            top = LayoutMargin;
            top = Row(top, outputFolderLabel, "Save the files to:", folderTextBox, 240);
            // Same row trick as the Activate button: the folder box runs from 250 to 490 and the
            // button starts at 500.
            Put(browseButton, "Browse", InputColumn + 250, top - RowHeight - 2);
            browseButton.Width = 90;
            // A menu item has no bounds, so only its text is set.
            resetMenuItem.Text = "Default folder";
            top = Row(top, outputFormatLabel, "Output format:", OutputFormatCombo);
            top = Row(top, videoQualityLabel, "Video quality:", videoQualityCombo, 320);
            top = Row(top, convertCheck, "Convert to video");
            top = Row(top, saveOriginalFilesCheck, "Keep the original files after conversion");
            top = Row(top, overwriteFilesCheck, "Overwrite existing files");
            top = Row(top, skipDownloadingCheck, "Skip videos that are already downloaded");
            top = Row(top, createPlaylistFolderCheck, "Create a folder for each playlist");
            top = Row(top, iTunesPlaylistCheck, "Create an iTunes playlist");
            top = Row(top, downloadSubtitlesCheck, "Download subtitles");
            top = Row(top, saveCoverCheck, "Save the video covers");
            top = Row(top, m3uPlaylistCheck, "Create an M3U playlist");
            Row(top, limitTitleCheck, "Limit the title length to:", maxTitleLengthUpDown, 70);

            // Row returns 40, the top of the list, which fills the space below the caption.
            top = Row(LayoutMargin, namePartsLabel, "Parts of the file name, in order (tick the ones to use):");
            itemsListView.SetBounds(LayoutMargin, top, 300, 140);
            nameColumn.Width = 276;
            Put(moveUpButton, "Up", itemsListView.Right + 8, top);
            Put(moveDownButton, "Down", itemsListView.Right + 8, top + 30);
            // The lines are sized, not placed: horizontal ones as wide as the list and vertical
            // ones as tall, each 1 pixel thick.
            listTopLine.Size = listBottomLine.Size = new Size(itemsListView.Width, 1);
            listLeftLine.Size = listRightLine.Size = new Size(1, itemsListView.Height);
            // Continues the rows below the 140-pixel list with a 10-pixel gap.
            top += itemsListView.Height + 10;
            top = Row(top, prefixLabel, "Text before the name:", prefixTextBox);
            top = Row(top, suffixLabel, "Text after the name:", suffixTextBox);
            top = Row(top, separatorLabel, "Separator:", separatorCombo);
            top = Row(top, dateFormatLabel, "Date format:", DateFormatCombo);
            top = Row(top, separateEnumerationCheck, "Number each playlist separately");
            top = Row(top, reverseEnumerationCheck, "Number in reverse order");
            top = Row(top, replaceUmlautsCheck, "Replace umlauts (\u00e4 becomes ae)");
            Row(top, exampleLabel, "Example:");
            // The example label has no input, so Row left it at top; the name text is placed right
            // after it, 3 pixels lower.
            exampleNameLabel.SetBounds(exampleLabel.Right + 2, top + 3, 460, 18);
            themeLabel.Visible = false;

            top = LayoutMargin;
            top = Row(top, autoNumberTracksCheck, "Number the tracks automatically");
            top = Row(top, useTitleCheck, "Use the video title as the track title");
            top = Row(top, autoCompleteTagsCheck, "Complete the tags automatically");
            top = Row(top, currentYearCheck, "Write the current year to the tags");
            top = Row(top, addArtworkCheck, "Add the cover to the file");
            Row(top, commentLabel, "Comment:", commentTextBox, 300);

            top = LayoutMargin;
            top = Row(top, autoPasteCheck, "Paste links from the clipboard automatically");
            top = Row(top, autoDownloadCheck, "Start downloading automatically");
            top = Row(top, retryFailedCheck, "Download failed videos again automatically");
            top = Row(top, fifoOrderCheck, "Download in the order the videos were added");
            top = Row(top, saveHistoryCheck, "Keep the download history");
            top = Row(top, clearHistoryLabel, "Clear the history:", clearHistoryCombo);
            top = Row(top, show3DFormatsCheck, "Show 3D formats");
            top = Row(top, simplePlaylistCheck, "Simple playlist window");
            top = Row(top, screenReaderCheck, "Support screen readers");
            top = Row(top, languageLabel, "Language:", LanguageCombo);
            top = Row(top, enableLoggingCheckBox, "Write a log");
            top = Row(top, logLevelLabel, "Log level:", logLevelComboBox);
            Put(openLogsFolderButton, "Open the logs folder", LayoutMargin, top);
            Put(sendLogReportButton, "Send a log report", 200, top);
            Put(openDiscordButton, "Open Discord", 396, top);
            // These controls are hidden, and none of them gets bounds on this page.
            foreach (Control unused in new Control[] { dnsCacheCheck, debugModeCheck, testProxyButton, proxyPortLabel, userLabel, passwordLabel })
                unused.Visible = false;

            // The combo takes the caption slot itself; its text is empty, so Put gives it zero
            // text width and the next line sets the width.
            top = Row(LayoutMargin, proxyModeCombo, "");
            proxyModeCombo.Width = 200;
            top = Row(top, proxyAddressLabel, "Address:", proxyAddressTextBox);
            top = Row(top, portLabel, "Port:", proxyPortTextBox, 70);
            top = Row(top, proxyUserLabel, "User name:", proxyUserTextBox);
            top = Row(top, proxyPasswordLabel, "Password:", proxyPasswordTextBox);
            proxyPasswordTextBox.UseSystemPasswordChar = true;
            top = Row(top, proxyConnectionsLabel, "Connections through the proxy:", proxyConnectionsUpDown, 70);
            top = Row(top, websiteLink, "Guides on the web site");
            Put(drmInfoButton, "About DRM-protected videos", LayoutMargin, top);

            top = Row(LayoutMargin, accountSiteLabel, "Site:", cookieSiteBox);
            top = Row(top, accountLoginLabel, "Login:", accountLoginTextBox);
            top = Row(top, accountPasswordLabel, "Password:", accountPasswordTextBox);
            accountPasswordTextBox.UseSystemPasswordChar = true;
            Row(top, useCookiesCheck, "Use the browser's cookies:", cookiePolicyBox);
            // false resumes layout without running a pass now.
            ResumeLayout(false);
        }

        /// <summary>
        /// Puts a row at top: control (with text) at the margin and, when given, input beside it in
        /// the input column. Returns the top of the next row.
        /// </summary>
        private int Row(int top, Control control, string text, Control input = null, int inputWidth = 200)
        {
            // A caption with an input beside it is moved 3 pixels below the row top; a check box,
            // or any control without an input, stays at the row top.
            Put(control, text, LayoutMargin, input != null && !(control is CheckBox) ? top + 3 : top);
            // Math.Max pushes the input right when the caption is long: a caption ending at 300
            // puts the input at 308 instead of 250. The input keeps its current height.
            if (input != null)
                input.SetBounds(Math.Max(InputColumn, control.Right + 8), top, inputWidth, input.Height);
            // Callers chain this value into the next call; on a page's last row it is dropped.
            return top + RowHeight;
        }

        /// <summary>
        /// Gives control its text and a size that fits it, at x, top. A check box keeps fitting its
        /// text when the code changes it.
        /// </summary>
        private static void Put(Control control, string text, int x, int top)
        {
            control.Text = text;
            // Only check boxes auto-size, so they keep fitting a text the code sets later; other
            // controls keep the bounds set below.
            control.AutoSize = control is CheckBox;
            // The text is measured in the control's own font; empty text measures zero wide, which
            // is why callers that pass "" set the size afterwards.
            Size size = TextRenderer.MeasureText(text, control.Font);
            bool button = control is ButtonBase && !(control is CheckBox);
            // 24 extra pixels for check boxes and buttons and 4 for everything else.
            int extra = control is CheckBox ? 24 : button ? 24 : 4;
            // Buttons are always 25 tall; others are the text height plus 2, at least 20. A text
            // measuring 60 by 15 gives a label 64 by 20 and a button 84 by 25.
            control.SetBounds(x, top, size.Width + extra, button ? 25 : Math.Max(size.Height + 2, 20));
        }

        /// <summary>
        /// The settings that say which parts go into a downloaded file's name.
        /// </summary>
        private class NameOptions
        {
            /// <summary>
            /// The provider is this class's only state; every property reads from it.
            /// </summary>
            private readonly PropsProvider provider;

            public NameOptions(PropsProvider provider)
            {
                this.provider = provider;
            }

            /// <summary>
            /// Each flag is looked up by the name of an enum value from Main.PreferenceKeys or
            /// Defs.PN, so renaming one of those values changes the key that is read.
            /// </summary>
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
        /// <summary>
        /// Resources are looked up for the given type, just as in the base manager.
        /// </summary>
        public DesignerResources(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Only a missing manifest is tolerated: in that case the object keeps the values it
        /// already has, and any other exception still reaches the caller.
        /// </summary>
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

        /// <summary>
        /// Returns null instead of throwing when no resources exist; a caller that casts the
        /// result, such as to Image, then receives null.
        /// </summary>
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
