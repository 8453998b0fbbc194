using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        private Label textItem1;
        private Label textItem2;
        private Label textItem3;
        private Label textItem4;
        private Label textItem5;
        private Label textItem6;
        private Label textItem7;
        private Label textItem8;
        private Label textItem9;
        private Label textItem10;
        private Label textItem11;
        private Label textItem12;
        private Label textItem13;
        private Label textItem14;
        private Label textItem15;
        private Label textItem16;
        private Label textItem17;
        private Label textItem18;
        private Label textItem19;
        private Label textItem20;
        private Label textItem21;
        private Label textItem22;
        private Label textItem23;
        private Label textItem24;
        private Label textItem25;
        private Label textItem26;
        private Label textItem27;
        private Label textItem28;
        private ToolStripMenuItem standardMenuItem1;
        private ToolStripMenuItem standardMenuItem2;
        private ToolStripMenuItem standardMenuItem3;
        private ToolStripMenuItem standardMenuItem4;
        private ToolStripMenuItem standardMenuItem5;
        private ToolStripMenuItem standardMenuItem6;
        private ToolStripMenuItem standardMenuItem7;
        private ToolStripMenuItem standardMenuItem8;
        private ToolStripMenuItem standardMenuItem9;
        private ToolStripMenuItem getTagsMenuItem;
        private ToolStripMenuItem tagsMenuItem;
        private ToolStripSeparator tagsSeparator;
        private ToolStripMenuItem DownloadMusicStripMenuItem;
        private ToolStripMenuItem ChangeMusicVideoModeStripMenuItem;
        private ToolStripMenuItem PrimaryToolStripMenuItem;
        private ToolStripMenuItem moreProgramsMenuItem;
        private System.Windows.Forms.Timer bannerRefreshTimer;
        private ToolStripMenuItem downloadSubtitlesMenuItem;
        private ToolStripMenuItem fullDetectionMenuItem;
        private ToolStripMenuItem copyUrlsMenuItem;
        private ToolStripMenuItem openInBrowserMenuItem;
        private ToolStripMenuItem renameMenuItem;

        public Main()
        {
            InitializeComponent();

            itemsLock = new object();
            playlistFormLock = new object();
            pendingConversionState = new object();
            syncLock = new object();
            syncLock2 = new object();
            itunesLock = new object();
            workerToken = new object();
            pauseEvent = new ManualResetEvent(true);
            cancelEvent = new ManualResetEvent(true);
            queuedItems = new List<DliItem>();
            activeItems = new List<DliItem>();
            completedItems = new List<DliItem>();
            processedItems = new List<DliItem>();
            random = new Random();
            ViewStateHolder = new StreamSorting.StreamComparer();
            CurrentBannerUrl = "";
            connectionCountCap = MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;

            AppRoamingPath = AppDataFolder;
            string logsFolder = Path.Combine(AppRoamingPath, "Logs");
            s_sExtraDebugFileName = Path.Combine(logsFolder, "ExtraDebug.log");
            s_sTestLogFileName = Path.Combine(logsFolder, "Test.log");
            downloadQueue = new YouTubeDownloadQueue.DownloadListStore(downloadView.Items, AppRoamingPath);
            workerState = new DownloadWorker(this);
            LayoutAdjuster = workerState;

            CheckAndRepairRegistry();
            // Starts the framework, registers and reads the saved settings, then the extender.
            InitializeExtender();
            if (string.IsNullOrEmpty(GetProvider().getString(Defs.PN.OutputFolder.ToString())))
                GetProvider().set(Defs.PN.OutputFolder.ToString(), GetDefaultOutputFolder());
            ThemeManager.Init(this);
            // The program's own preset list; an extender already shows its own, with the saved preset applied.
            if (appExtender is DummyExtender)
                LoadPresetList();
            InitializeWindow();
            CreateQualityMenu();
            CreateSubtitleMenu();
            BuildLanguageMenu();
            InitializeBanner();
            InitCpuCounter();
            ConfigureHistoryTimer();
            historyTimer.Start();
            MinimizeToTray = GetProvider().getBool(PreferenceKeys.MinimizeToSystemTray.ToString());
            trayIcon.Visible = MinimizeToTray;

            Load += new EventHandler(OnMainFormLoad);
            Shown += new EventHandler(HandleFormShown);
            Resize += new EventHandler(HandleMainResize);
            Resize += new EventHandler(OnMinimizedToTray);
            HelpRequested += new HelpEventHandler(OnHelpButtonClicked);
            Activated += new EventHandler(HandleMainActivated);
            DragEnter += new DragEventHandler(OnDragEnter);
            DragOver += new DragEventHandler(OnDragOver);
            DragDrop += new DragEventHandler(OnDragDrop);
        }

        /// <summary>
        /// The window's controls, created and laid out plainly: the menu, the tool row with the
        /// preset combo and the paste, download and settings buttons, the download list, and the
        /// links panel with the status line.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.idleTimer = new System.Windows.Forms.Timer(this.components);
            this.nameColumn = new DataGridViewTextBoxColumn();
            this.sizeColumn = new DataGridViewTextBoxColumn();
            this.urlColumn = new DataGridViewTextBoxColumn();
            this.statusColumn = new DataGridViewTextBoxColumn();
            this.pathColumn = new DataGridViewTextBoxColumn();
            this.durationColumn = new DataGridViewTextBoxColumn();
            this.formatColumn = new DataGridViewTextBoxColumn();
            this.listContextMenu = new ContextMenuStrip(this.components);
            this.menuAddItem = new ToolStripMenuItem();
            this.menuDelete = new ToolStripMenuItem();
            this.menuResume = new ToolStripMenuItem();
            this.menuSeparator01 = new ToolStripSeparator();
            this.menuRemove = new ToolStripMenuItem();
            this.filterMenuItem = new ToolStripMenuItem();
            this.menuDownloadAgain = new ToolStripMenuItem();
            this.presetComboBox = new ComboBox();
            this.selectAllMenuItem = new ToolStripMenuItem();
            this.menuSeparator02 = new ToolStripSeparator();
            this.menuOpenFolder = new ToolStripMenuItem();
            this.actionButton2 = new Button();
            this.menuSeparator03 = new ToolStripSeparator();
            this.menuPresets = new ToolStripMenuItem();
            this.saveMenuItem = new ToolStripMenuItem();
            this.menuSeparator04 = new ToolStripSeparator();
            this.menuSeparator05 = new ToolStripSeparator();
            this.exportSaveDialog = new SaveFileDialog();
            this.importOpenDialog = new OpenFileDialog();
            this.menuSeparator06 = new ToolStripSeparator();
            this.menuPause = new ToolStripMenuItem();
            this.aboutMenuItem = new ToolStripMenuItem();
            this.updateMenuItem = new ToolStripMenuItem();
            this.exitMenuItem = new ToolStripMenuItem();
            this.mainToolTip = new ToolTip(this.components);
            this.actionButton = new Button();
            this.openOptionsMenuItem = new ToolStripMenuItem();
            this.languageMenuItem = new ToolStripMenuItem();
            this.proxyMenuItem = new ToolStripMenuItem();
            this.activateMenuItem = new ToolStripMenuItem();
            this.historyMenuItem = new ToolStripMenuItem();
            this.presetMenuItem = new ToolStripMenuItem();
            this.clearMenuItem = new ToolStripMenuItem();
            this.playlistMenuItem = new ToolStripMenuItem();
            this.autoDownloadMenuItem = new ToolStripMenuItem();
            this.shutDownMenuItem = new ToolStripMenuItem();
            this.viewMenuItem = new ToolStripMenuItem();
            this.menuPlay = new ToolStripMenuItem();
            this.menuSeparator07 = new ToolStripSeparator();
            this.registerMenuItem = new ToolStripMenuItem();
            this.menuSeparator08 = new ToolStripSeparator();
            this.supportMenuItem = new ToolStripMenuItem();
            this.feedbackMenuItem = new ToolStripMenuItem();
            this.checkUpdateMenuItem = new ToolStripMenuItem();
            this.websiteMenuItem = new ToolStripMenuItem();
            this.donateMenuItem = new ToolStripMenuItem();
            this.privacyMenuItem = new ToolStripMenuItem();
            this.licenseMenuItem = new ToolStripMenuItem();
            this.creditsMenuItem = new ToolStripMenuItem();
            this.logMenuItem = new ToolStripMenuItem();
            this.debugMenuItem = new ToolStripMenuItem();
            this.resetMenuItem = new ToolStripMenuItem();
            this.menuSeparator09 = new ToolStripSeparator();
            this.menuSeparator10 = new ToolStripSeparator();
            this.menuSeparator11 = new ToolStripSeparator();
            this.trayMenuItem = new ToolStripMenuItem();
            this.trayShowMenuItem = new ToolStripMenuItem();
            this.trayExitMenuItem = new ToolStripMenuItem();
            this.downloadView = new Dl2View();
            this.menuStart = new ToolStripMenuItem();
            this.mainMenuStrip = new MenuStrip();
            this.menuSeparator12 = new ToolStripSeparator();
            this.editMenuItem = new ToolStripMenuItem();
            this.menuSeparator13 = new ToolStripSeparator();
            this.menuSeparator14 = new ToolStripSeparator();
            this.menuSeparator15 = new ToolStripSeparator();
            this.downloadMenuItem = new ToolStripMenuItem();
            this.menuSeparator16 = new ToolStripSeparator();
            this.languagesMenu = new ToolStripMenuItem();
            this.menuSeparator17 = new ToolStripSeparator();
            this.pauseMenuItem = new ToolStripMenuItem();
            this.menuSeparator18 = new ToolStripSeparator();
            this.resumeMenuItem = new ToolStripMenuItem();
            this.TopLinkLabel = new LinkLabel();
            this.contextMenu = new ContextMenuStrip(this.components);
            this.statusLabel5 = new Label();
            this.statusLabel4 = new Label();
            this.menuRepeat = new ToolStripMenuItem();
            this.addButton = new Button();
            this.linksPanel = new Panel();
            this.FooterLinkLabel = new LinkLabel();
            this.statusLabel = new Label();
            this.menuStop = new ToolStripMenuItem();
            this.fitMenuItem = new ToolStripMenuItem();
            this.menuSeparator19 = new ToolStripSeparator();
            this.popularMenu = new ToolStripMenuItem();
            this.recentFileMenuItem = new ToolStripMenuItem();
            this.clearRecentMenuItem = new ToolStripMenuItem();
            this.showLogMenuItem = new ToolStripMenuItem();
            this.showStatsMenuItem = new ToolStripMenuItem();
            this.refreshMenuItem = new ToolStripMenuItem();
            this.sortByNameMenuItem = new ToolStripMenuItem();
            this.addTimer = new System.Windows.Forms.Timer(this.components);
            this.menuSeparator20 = new ToolStripSeparator();
            this.menuSeparator21 = new ToolStripSeparator();
            this.optionsMenuItem = new ToolStripMenuItem();
            this.AddIconButton = new IconButton();
            this.RemoveIconButton = new IconButton();
            this.SettingsIconButton = new IconButton();
            this.menuRetryFailed = new ToolStripMenuItem();
            this.stopMenuItem = new ToolStripMenuItem();
            this.restartMenuItem = new ToolStripMenuItem();
            this.pauseAllMenuItem = new ToolStripMenuItem();
            this.menuSeparator22 = new ToolStripSeparator();
            this.resumeAllMenuItem = new ToolStripMenuItem();
            this.cancelAllMenuItem = new ToolStripMenuItem();
            this.retryMenuItem = new ToolStripMenuItem();
            this.skipMenuItem = new ToolStripMenuItem();
            this.menuSeparator23 = new ToolStripSeparator();
            this.moveUpMenuItem = new ToolStripMenuItem();
            this.moveDownMenuItem = new ToolStripMenuItem();
            this.copyMenuItem = new ToolStripMenuItem();
            this.pasteMenuItem = new ToolStripMenuItem();
            this.cutMenuItem = new ToolStripMenuItem();
            this.undoMenuItem = new ToolStripMenuItem();
            this.redoMenuItem = new ToolStripMenuItem();
            this.findMenuItem = new ToolStripMenuItem();
            this.replaceMenuItem = new ToolStripMenuItem();
            this.gotoMenuItem = new ToolStripMenuItem();
            this.bookmarkMenuItem = new ToolStripMenuItem();
            this.downloadButton = new IconButton();
            this.historyTimer = new System.Windows.Forms.Timer(this.components);
            this.downloadStatusMenuItem = new ToolStripMenuItem();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.exportListMenuItem = new ToolStripMenuItem();
            this.importListMenuItem = new ToolStripMenuItem();
            this.menuSeparator24 = new ToolStripSeparator();
            this.printMenuItem = new ToolStripMenuItem();
            this.emailMenuItem = new ToolStripMenuItem();
            this.shareMenuItem = new ToolStripMenuItem();
            this.reportMenuItem = new ToolStripMenuItem();
            this.screenshotMenuItem = new ToolStripMenuItem();
            this.menuSeparator25 = new ToolStripSeparator();
            this.HelpLinkLabel = new LinkLabel();
            this.popularSeparator = new ToolStripSeparator();
            this.configurePopularMenuItem = new ToolStripMenuItem();
            this.statusTimer = new System.Windows.Forms.Timer(this.components);
            this.notifyMenuItem = new ToolStripMenuItem();
            this.trayIcon = new NotifyIcon(this.components);
            this.trayContextMenu = new ContextMenuStrip(this.components);
            this.notifyShowMenuItem = new ToolStripMenuItem();
            this.menuOutputFolder = new ToolStripMenuItem();
            this.headerPanel = new Panel();
            this.statusLabel2 = new Label();
            this.iconPictureBox = new PictureBox();
            this.statusLabel3 = new Label();
            this.progressBar = new AdvancedProgressBar();
            this.progressContextMenu = new ContextMenuStrip(this.components);
            this.progressCopyMenuItem = new ToolStripMenuItem();
            this.progressOpenMenuItem = new ToolStripMenuItem();
            this.progressFolderMenuItem = new ToolStripMenuItem();
            this.CloseTimer = new System.Windows.Forms.Timer(this.components);
            this.menuSeparator27 = new ToolStripSeparator();
            this.pasteUrlMenuItem = new ToolStripMenuItem();
            this.downloadAllMenuItem = new ToolStripMenuItem();
            this.removeAllMenuItem = new ToolStripMenuItem();
            this.clearCompletedMenuItem = new ToolStripMenuItem();
            this.updateLinkLabel = new LinkLabel();
            this.toolsMenuItem = new ToolStripMenuItem();
            this.helpMenuItem = new ToolStripMenuItem();
            this.textItem1 = new Label();
            this.textItem2 = new Label();
            this.textItem3 = new Label();
            this.textItem4 = new Label();
            this.textItem5 = new Label();
            this.textItem6 = new Label();
            this.textItem7 = new Label();
            this.textItem8 = new Label();
            this.textItem9 = new Label();
            this.textItem10 = new Label();
            this.textItem11 = new Label();
            this.textItem12 = new Label();
            this.textItem13 = new Label();
            this.textItem14 = new Label();
            this.textItem15 = new Label();
            this.textItem16 = new Label();
            this.textItem17 = new Label();
            this.textItem18 = new Label();
            this.textItem19 = new Label();
            this.textItem20 = new Label();
            this.textItem21 = new Label();
            this.textItem22 = new Label();
            this.textItem23 = new Label();
            this.textItem24 = new Label();
            this.textItem25 = new Label();
            this.textItem26 = new Label();
            this.textItem27 = new Label();
            this.textItem28 = new Label();
            this.standardMenuItem1 = new ToolStripMenuItem();
            this.standardMenuItem2 = new ToolStripMenuItem();
            this.standardMenuItem3 = new ToolStripMenuItem();
            this.standardMenuItem4 = new ToolStripMenuItem();
            this.standardMenuItem5 = new ToolStripMenuItem();
            this.standardMenuItem6 = new ToolStripMenuItem();
            this.standardMenuItem7 = new ToolStripMenuItem();
            this.standardMenuItem8 = new ToolStripMenuItem();
            this.standardMenuItem9 = new ToolStripMenuItem();
            this.getTagsMenuItem = new ToolStripMenuItem();
            this.tagsMenuItem = new ToolStripMenuItem();
            this.tagsSeparator = new ToolStripSeparator();
            this.DownloadMusicStripMenuItem = new ToolStripMenuItem();
            this.ChangeMusicVideoModeStripMenuItem = new ToolStripMenuItem();
            this.PrimaryToolStripMenuItem = new ToolStripMenuItem();
            this.moreProgramsMenuItem = new ToolStripMenuItem();
            this.bannerRefreshTimer = new System.Windows.Forms.Timer(this.components);
            this.downloadSubtitlesMenuItem = new ToolStripMenuItem();
            this.fullDetectionMenuItem = new ToolStripMenuItem();
            this.copyUrlsMenuItem = new ToolStripMenuItem();
            this.openInBrowserMenuItem = new ToolStripMenuItem();
            this.renameMenuItem = new ToolStripMenuItem();

            this.SuspendLayout();

            // Menu
            this.downloadMenuItem.Text = "&Downloads";
            this.editMenuItem.Text = "&Edit";
            this.viewMenuItem.Text = "&View";
            this.popularMenu.Text = "&Popular";
            this.toolsMenuItem.Text = "&Tools";
            this.helpMenuItem.Text = "&Help";
            this.mainMenuStrip.Items.AddRange(new ToolStripItem[] {
                this.downloadMenuItem, this.editMenuItem, this.viewMenuItem, this.popularMenu, this.toolsMenuItem, this.helpMenuItem });

            // Downloads: the commands for the whole list. Pause and resume act on the selection
            // when there is one.
            this.pasteUrlMenuItem.Text = "&Paste URL";
            this.pasteUrlMenuItem.ShortcutKeys = Keys.Control | Keys.V;
            this.pasteUrlMenuItem.Click += new EventHandler(this.OnOpenFolderClick);
            this.importListMenuItem.Text = "&Import list...";
            this.importListMenuItem.Click += new EventHandler(this.OnImportListClick);
            this.exportListMenuItem.Text = "E&xport list...";
            this.exportListMenuItem.Click += new EventHandler(this.ExportUrlListToFile);
            this.downloadAllMenuItem.Text = "&Download all";
            this.downloadAllMenuItem.Click += new EventHandler(this.OnMainFormLoad2);
            this.pauseAllMenuItem.Text = "Pa&use";
            this.pauseAllMenuItem.Click += new EventHandler(this.OnPauseClick);
            this.resumeAllMenuItem.Text = "&Resume";
            this.resumeAllMenuItem.Click += new EventHandler(this.OnResumeClick);
            this.stopMenuItem.Text = "&Stop all";
            this.stopMenuItem.Click += (sender, e) => this.CollectActiveItems();
            this.cancelAllMenuItem.Text = "&Cancel all";
            this.cancelAllMenuItem.Click += (sender, e) => this.CollectActiveItems();
            this.retryMenuItem.Text = "Retry &failed";
            this.retryMenuItem.Click += new EventHandler(this.OnRetryFailedClick);
            this.clearMenuItem.Text = "C&lear list";
            this.clearMenuItem.Click += new EventHandler(this.OnClearAllClick);
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += new EventHandler(this.OnExitClick);
            this.downloadMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.pasteUrlMenuItem, this.importListMenuItem, this.exportListMenuItem, this.menuSeparator20,
                this.downloadAllMenuItem, this.pauseAllMenuItem, this.resumeAllMenuItem, this.stopMenuItem, this.cancelAllMenuItem,
                this.retryMenuItem, this.menuSeparator21, this.clearMenuItem, this.menuSeparator22, this.exitMenuItem });

            // Edit: the commands for the selected items.
            this.copyMenuItem.Text = "&Copy titles";
            this.copyMenuItem.Click += new EventHandler(this.CopySelectedTitles);
            this.copyUrlsMenuItem.Text = "Copy &URLs";
            this.copyUrlsMenuItem.Click += new EventHandler(this.videoItemCopyURLToolStripMenuItem_Click);
            this.openInBrowserMenuItem.Text = "Open in &browser";
            this.openInBrowserMenuItem.Click += new EventHandler(this.OpenSelectedInBrowser);
            this.renameMenuItem.Text = "Re&name";
            this.renameMenuItem.ShortcutKeys = Keys.F2;
            this.renameMenuItem.Click += new EventHandler(this.EditSelectedTitle);
            this.menuRemove.Text = "&Remove selected";
            this.menuRemove.Click += new EventHandler(this.OnListItemActivated);
            this.editMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.copyMenuItem, this.copyUrlsMenuItem, this.openInBrowserMenuItem, this.renameMenuItem, this.menuSeparator23, this.menuRemove });

            // View
            this.historyMenuItem.Text = "&History";
            this.historyMenuItem.Click += new EventHandler(this.ShowHistoryDialog);
            this.showStatsMenuItem.Text = "&Statistics";
            this.showStatsMenuItem.Click += new EventHandler(this.OnStatisticsClicked);
            // The language items are made by BuildLanguageMenu; a click runs OnPresetChosen.
            this.languagesMenu.Text = "&Language";
            this.viewMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.historyMenuItem, this.showStatsMenuItem, this.languagesMenu });

            // Popular: BuildPopularMenu fills it with the lists, the separator and the item that
            // configures them.
            this.configurePopularMenuItem.Text = "&Configure...";
            this.configurePopularMenuItem.Click += new EventHandler(this.OnConfigurePopularListClick);
            this.popularMenu.DropDownItems.AddRange(new ToolStripItem[] { this.popularSeparator, this.configurePopularMenuItem });

            // Tools. SetCulture hides the tag items when the edition doesn't edit tags.
            this.openOptionsMenuItem.Text = "&Options...";
            this.openOptionsMenuItem.Click += new EventHandler(this.ApplySettings);
            this.downloadSubtitlesMenuItem.Text = "Download &subtitles";
            this.downloadSubtitlesMenuItem.CheckOnClick = true;
            this.downloadSubtitlesMenuItem.Click += new EventHandler(this.OnDownloadSubtitlesChanged);
            this.fullDetectionMenuItem.Text = "&Full detection";
            this.fullDetectionMenuItem.CheckOnClick = true;
            this.fullDetectionMenuItem.Click += new EventHandler(this.toolStripMenuItemFullDetection_Click);
            this.tagsMenuItem.Text = "Edit &tags...";
            this.tagsMenuItem.Click += new EventHandler(this.OnConvertClicked);
            this.getTagsMenuItem.Text = "&Get tags";
            this.getTagsMenuItem.Click += new EventHandler(this.OnGetTagsClick);
            this.proxyMenuItem.Text = "Connection &troubleshooter...";
            this.proxyMenuItem.Click += new EventHandler(this.RunTroubleshooter);
            // BuildMoreProgramsMenu adds the company's programs installed here.
            this.moreProgramsMenuItem.Text = "&More programs";
            this.toolsMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.openOptionsMenuItem, this.downloadSubtitlesMenuItem, this.fullDetectionMenuItem, this.tagsSeparator, this.tagsMenuItem,
                this.getTagsMenuItem, this.menuSeparator24, this.proxyMenuItem, this.moreProgramsMenuItem });

            // Help: the company's pages, the reports and the update check.
            this.standardMenuItem1.Text = "&Help";
            this.standardMenuItem1.Click += new EventHandler(this.OpenHelpUrl);
            this.standardMenuItem2.Text = "&Frequently asked questions";
            this.standardMenuItem2.Click += new EventHandler(this.OpenFaqPage);
            this.standardMenuItem3.Text = "&Tutorial";
            this.standardMenuItem3.Click += new EventHandler(this.OpenTutorialPage);
            this.supportMenuItem.Text = "&Support";
            this.supportMenuItem.Click += new EventHandler(this.OpenSupportPage);
            this.standardMenuItem4.Text = "Support f&orum";
            this.standardMenuItem4.Click += new EventHandler(this.OpenSupportForumPage);
            this.standardMenuItem5.Text = "Fo&rum";
            this.standardMenuItem5.Click += new EventHandler(this.OpenForumPage);
            this.feedbackMenuItem.Text = "Send f&eedback";
            this.feedbackMenuItem.Click += new EventHandler(this.OpenFeedbackPage);
            this.standardMenuItem6.Text = "&Contact us";
            this.standardMenuItem6.Click += new EventHandler(this.OpenContactPage);
            this.standardMenuItem7.Text = "&News";
            this.standardMenuItem7.Click += new EventHandler(this.OpenNewsPage);
            this.websiteMenuItem.Text = "Company &web site";
            this.websiteMenuItem.Click += new EventHandler(this.OpenCompanyWebsite);
            this.PrimaryToolStripMenuItem.Text = "&Product page";
            this.PrimaryToolStripMenuItem.Click += new EventHandler(this.OpenProductPage);
            this.privacyMenuItem.Text = "Pri&vacy policy";
            this.privacyMenuItem.Click += new EventHandler(this.OpenPrivacyPage);
            this.standardMenuItem8.Text = "Terms of &use";
            this.standardMenuItem8.Click += new EventHandler(this.OpenTermsPage);
            this.licenseMenuItem.Text = "&Licence";
            this.licenseMenuItem.Click += new EventHandler(this.OpenLicensePage);
            this.donateMenuItem.Text = "&Donate";
            this.donateMenuItem.Click += new EventHandler(this.OpenDonatePage);
            this.standardMenuItem9.Text = "Reso&urces";
            this.standardMenuItem9.Click += new EventHandler(this.OpenResourcesPage);
            this.logMenuItem.Text = "Send &log report";
            this.logMenuItem.Click += new EventHandler(this.OnLogReportClick);
            this.reportMenuItem.Text = "System re&port";
            this.reportMenuItem.Click += new EventHandler(this.OnSystemReportClick);
            this.checkUpdateMenuItem.Text = "Check for &updates";
            this.checkUpdateMenuItem.Click += new EventHandler(this.OnCheckForUpdateClick);
            this.aboutMenuItem.Text = "&About";
            this.aboutMenuItem.Click += new EventHandler(this.OpenAboutPage);
            this.helpMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.standardMenuItem1, this.standardMenuItem2, this.standardMenuItem3, this.menuSeparator09,
                this.supportMenuItem, this.standardMenuItem4, this.standardMenuItem5, this.feedbackMenuItem, this.standardMenuItem6,
                this.standardMenuItem7, this.menuSeparator10, this.websiteMenuItem, this.PrimaryToolStripMenuItem, this.privacyMenuItem,
                this.standardMenuItem8, this.licenseMenuItem, this.donateMenuItem, this.standardMenuItem9, this.menuSeparator11,
                this.logMenuItem, this.reportMenuItem, this.menuSeparator19, this.checkUpdateMenuItem, this.aboutMenuItem });

            // Context menu of the list. UpdateMenuState enables each item by what it acts on when
            // the menu opens (the item names don't always say it): Play/Open shows for one
            // completed item, "Retry failed" needs a failed item and nothing running, "Output
            // folder" a selected item not downloaded yet, Resume an unfinished item.
            this.menuAddItem.Text = "&Paste URL";
            this.menuAddItem.Click += new EventHandler(this.OnOpenFolderClick);
            this.menuStart.Text = "&Download";
            this.menuStart.Click += new EventHandler(this.OnMainFormLoad2);
            this.menuPause.Text = "&Pause";
            this.menuPause.Click += new EventHandler(this.OnPauseClick);
            this.menuResume.Text = "R&esume";
            this.menuResume.Click += new EventHandler(this.OnResumeClick);
            this.menuStop.Text = "S&top all";
            this.menuStop.Click += (sender, e) => this.CollectActiveItems();
            this.menuRetryFailed.Text = "Retry &failed";
            this.menuRetryFailed.Click += new EventHandler(this.OnRetryFailedClick);
            this.menuPlay.Text = "P&lay";
            this.menuPlay.Click += new EventHandler(this.OpenSelectedFiles);
            this.menuOpenFolder.Text = "Open output &folder";
            this.menuOpenFolder.Click += new EventHandler(this.OnOpenOutputClicked);
            this.menuOutputFolder.Text = "&Output folder...";
            this.menuOutputFolder.Click += new EventHandler(this.OnBrowseOutputClicked);
            this.menuPresets.Text = "Pre&set";
            this.menuDownloadAgain.Text = "Download &again";
            this.menuDownloadAgain.Click += new EventHandler(this.DownloadSelectedAgain);
            this.menuDelete.Text = "&Remove";
            this.menuDelete.Click += new EventHandler(this.OnListItemActivated);
            this.listContextMenu.Items.AddRange(new ToolStripItem[] {
                this.menuAddItem, this.menuSeparator01, this.menuStart, this.menuPause, this.menuResume, this.menuStop,
                this.menuRetryFailed, this.menuSeparator02, this.menuPlay, this.menuOpenFolder, this.menuOutputFolder, this.menuPresets,
                this.menuSeparator03, this.menuDownloadAgain, this.menuDelete });
            this.listContextMenu.Opening += new CancelEventHandler(this.OnContextMenuOpening);
            this.listContextMenu.Closing += new ToolStripDropDownClosingEventHandler(this.OnDropDownClosing);

            // Tray
            this.trayShowMenuItem.Text = "&Show";
            this.trayShowMenuItem.Click += (sender, e) => this.RestoreOnLeftClick(sender, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            this.trayExitMenuItem.Text = "E&xit";
            this.trayExitMenuItem.Click += new EventHandler(this.OnExitClick);
            this.trayContextMenu.Items.AddRange(new ToolStripItem[] {
                this.trayShowMenuItem, this.trayExitMenuItem });
            this.trayIcon.ContextMenuStrip = this.trayContextMenu;
            this.trayIcon.Icon = global::FreeAllDownload.Properties.Resources.main_icon;
            this.trayIcon.MouseClick += new MouseEventHandler(this.RestoreOnLeftClick);

            // Update notice above the tool row
            this.headerPanel.Dock = DockStyle.Top;
            this.headerPanel.Height = 26;
            this.headerPanel.Visible = false;
            this.statusLabel3.AutoSize = true;
            this.statusLabel3.Location = new Point(8, 6);
            this.statusLabel3.Text = "A new version is available";
            this.updateLinkLabel.AutoSize = true;
            this.updateLinkLabel.Location = new Point(200, 6);
            this.updateLinkLabel.Text = "Download it";
            this.updateLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnDownloadLinkClicked);
            this.progressBar.Location = new Point(300, 6);
            this.progressBar.Size = new Size(200, 14);
            this.progressBar.Visible = false;
            this.headerPanel.Controls.AddRange(new Control[] { this.statusLabel3, this.updateLinkLabel, this.progressBar });

            // Tool row
            this.AddIconButton.Location = new Point(8, 34);
            this.AddIconButton.Size = new Size(32, 28);
            this.AddIconButton.Text = "+";
            this.AddIconButton.Click += new EventHandler(this.OnOpenFolderClick);
            this.addButton.Name = "buttonPaste";
            this.addButton.Location = new Point(8, 34);
            this.addButton.Size = new Size(96, 28);
            this.addButton.Text = "Paste";
            this.addButton.Click += new EventHandler(this.OnOpenFolderClick);
            this.RemoveIconButton.Location = new Point(144, 34);
            this.RemoveIconButton.Size = new Size(32, 28);
            this.RemoveIconButton.Text = "-";
            this.RemoveIconButton.Click += new EventHandler(this.OnListItemActivated);
            this.presetComboBox.Name = "cmbPreset";
            this.presetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.presetComboBox.Location = new Point(112, 37);
            this.presetComboBox.Size = new Size(220, 24);
            this.presetComboBox.SelectedIndexChanged += new EventHandler(this.OnPresetSelectionChanged);
            this.actionButton.Location = new Point(340, 34);
            this.actionButton.Size = new Size(110, 28);
            this.actionButton.Text = "Download";
            this.actionButton.Click += new EventHandler(this.OnMainFormLoad2);
            this.actionButton2.Location = new Point(340, 34);
            this.actionButton2.Size = new Size(110, 28);
            this.actionButton2.Text = "Download";
            this.actionButton2.Visible = false;
            this.actionButton2.Click += new EventHandler(this.OnMainFormLoad2);
            this.SettingsIconButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SettingsIconButton.Location = new Point(752, 34);
            this.SettingsIconButton.Size = new Size(40, 28);
            this.SettingsIconButton.Text = "...";
            this.SettingsIconButton.Click += new EventHandler(this.ApplySettings);
            this.iconPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.iconPictureBox.Location = new Point(556, 34);
            this.iconPictureBox.Size = new Size(28, 28);

            // Download list
            this.downloadView.Name = "downloadView";
            this.downloadView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.downloadView.Location = new Point(0, 68);
            this.downloadView.Size = new Size(800, 452);
            this.downloadView.ContextMenuStrip = this.listContextMenu;
            this.downloadView.RowAction += new EventHandler<Dl2View.RowActionEventArgs>(this.HandleRowAction);
            this.downloadView.AllowDrop = true;
            this.downloadView.DragEnter += new DragEventHandler(this.OnDragEnter);
            this.downloadView.DragOver += new DragEventHandler(this.OnDragOver);
            this.downloadView.DragDrop += new DragEventHandler(this.OnDragDrop);

            // Links panel with the status line
            // The links panel is the empty list's hint, laid over the middle of the list.
            this.linksPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.linksPanel.Location = new Point(0, 200);
            this.linksPanel.Size = new Size(800, 80);
            this.linksPanel.BackColor = SystemColors.Window;
            this.downloadButton.Location = new Point(340, 34);
            this.downloadButton.Size = new Size(120, 28);
            this.downloadButton.Text = "Download";
            this.downloadButton.Click += new EventHandler(this.OnActionClick);
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new Point(8, 40);
            this.statusLabel2.Location = new Point(480, 40);
            // The company's site, at the right end of the tool row (LayoutControls places it).
            this.TopLinkLabel.AutoSize = true;
            this.TopLinkLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.TopLinkLabel.Location = new Point(720, 40);
            this.TopLinkLabel.Text = "Web site";
            this.TopLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnWebsiteLinkClicked);
            this.FooterLinkLabel.AutoSize = true;
            this.FooterLinkLabel.Location = new Point(8, 58);
            this.FooterLinkLabel.Text = "How to download";
            this.FooterLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OpenLinkInBrowser);
            this.HelpLinkLabel.AutoSize = true;
            this.HelpLinkLabel.Location = new Point(600, 58);
            this.HelpLinkLabel.Text = "Help";
            this.HelpLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnHelpLinkClicked);
            this.statusLabel2.AutoSize = true;
            // The line the list ends at; an edition's extender finds it by name and moves it up to
            // make room for its own controls below the list.
            this.statusLabel4.Name = "lInfo2Num";
            this.statusLabel4.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
            this.statusLabel4.Bounds = new Rectangle(0, 459, 800, 1);
            this.statusLabel5.AutoSize = true;
            this.linksPanel.Controls.AddRange(new Control[] {
                this.statusLabel, this.FooterLinkLabel, this.HelpLinkLabel,
                this.statusLabel2, this.statusLabel5 });
            foreach (Label textItem in new[] { textItem1, textItem2, textItem3, textItem4, textItem5, textItem6, textItem7,
                textItem8, textItem9, textItem10, textItem11, textItem12, textItem13, textItem14, textItem15, textItem16,
                textItem17, textItem18, textItem19, textItem20, textItem21, textItem22, textItem23, textItem24, textItem25,
                textItem26, textItem27, textItem28 })
            {
                textItem.AutoSize = true;
                textItem.Visible = false;
                this.linksPanel.Controls.Add(textItem);
            }

            // Timers and dialogs
            this.addTimer.Interval = 1000;
            this.addTimer.Tick += new EventHandler(this.OnCloseTimerTick);
            this.CloseTimer.Interval = 5000;
            this.CloseTimer.Tick += new EventHandler(this.OnPollTimerTick);
            this.historyTimer.Tick += new EventHandler(this.OnHistoryTimerTick);
            this.idleTimer.Tick += new EventHandler(this.OnIdleTimerTick);
            this.bannerRefreshTimer.Interval = 30000;
            this.bannerRefreshTimer.Tick += new EventHandler(this.OnRefreshBanner);
            this.refreshTimer.Interval = 1000;
            this.exportSaveDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
            this.importOpenDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";

            // Form
            this.AllowDrop = true;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 540);
            this.MinimumSize = new Size(640, 400);
            this.Icon = global::FreeAllDownload.Properties.Resources.main_icon;
            this.MainMenuStrip = this.mainMenuStrip;
            this.Controls.Add(this.linksPanel);
            this.Controls.Add(this.downloadView);
            this.Controls.AddRange(new Control[] {
                this.AddIconButton, this.addButton, this.RemoveIconButton, this.presetComboBox, this.downloadButton, this.actionButton,
                this.actionButton2, this.iconPictureBox, this.SettingsIconButton, this.TopLinkLabel });
            this.Controls.Add(this.statusLabel4);
            this.Controls.Add(this.headerPanel);
            this.Controls.Add(this.mainMenuStrip);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private partial class DownloadWorker
        {
            public DownloadWorker(Main form)
            {
                this.form = form;
            }
        }
    }
}
