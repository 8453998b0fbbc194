/*
 * Sets up an options dialog that derives from OptionsFormBase and holds the controls for general,
 * folder, file name, tag, proxy, account, premium and advanced settings. A static constructor runs
 * once per type: it fills the shared DateFormatOptions array from the string table and then calls
 * BuildDelimiterChoices. Each instance constructor then creates the shared logger if it does not
 * exist yet, builds the controls, applies layout, attaches a DPI helper, stores the preset list,
 * fills the log level combo and calls Init and InitializeLayout, in that order. Four public events
 * let the owner react to history clearing, resets, registration and toolbar installation.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
	public partial class OptionsForm : OptionsFormBase
	{
		#region
		/// <summary>
		/// These events are declared here and raised by code outside this constructor, so a
		/// subscriber only receives them after adding a handler.
		/// </summary>
		public event VoidDelegate ClearHistoryClicked;
		public event VoidDelegate ResetToDefaultsClicked;
		public event PerformRegistrationDelegate PerformRegistration;
		public event VoidDelegate InstallToolbar;
		#endregion

		#region

		/// <summary>
		/// Fixed name string kept as a constant.
		/// </summary>
		private const string PrerequisiteCheckName = "PrerequisiteCheck";
		/// <summary>
		/// Six, the same as the number of section item fields declared below.
		/// </summary>
		private const int MaxItemCount = 6;

		/// <summary>
		/// Fixed RGB colors, so they do not follow the system theme.
		/// </summary>
		private Color COLOR_LIST_BOX_BACK_COLOR = Color.FromArgb(226, 227, 234);
		private Color COLOR_LISTBOX_BORDER = Color.FromArgb(171, 173, 179);
		private Color ErrorLabelColor = Color.FromArgb(227, 233, 239);
		private Color hoverBlueColor = Color.FromArgb(181, 207, 231);
		private Color accentBlueColor = Color.FromArgb(61, 123, 173);
		private Color selectedBlueColor = Color.FromArgb(183, 217, 237);

		/// <summary>
		/// One list item per section; together they are six, matching MaxItemCount.
		/// </summary>
		private ListViewItem GeneralSectionItem;
		private ListViewItem VideoSectionItem;
		private ListViewItem SubtitleSectionItem;
		private ListViewItem FourthSectionItem;
		private ListViewItem FifthSectionItem;
		private ListViewItem AboutSectionItem;

		/// <summary>
		/// The form starts on the General tab until something changes this field.
		/// </summary>
		private OptionsForm.TabType currentTab = OptionsForm.TabType.General;

		/// <summary>
		/// Static, so every instance shares one writer, and it is created only by the first
		/// constructor that finds it null.
		/// </summary>
		private static ILogWriter logWriter;

		/// <summary>
		/// Starts at zero.
		/// </summary>
		private int _darea_height = 0;
		/// <summary>
		/// Starts at Logger.LevelTrace.
		/// </summary>
		private int savedLogLevel = Logger.LevelTrace;

		/// <summary>
		/// Static and initially empty, so all instances share the same map.
		/// </summary>
		private static IDictionary<string, string> _lang_codes = new Dictionary<string, string>();

		private IList<Preset> presets;

		/// <summary>
		/// Static, so its value is shared by every instance.
		/// </summary>
		private static int _scroll_height;

		/// <summary>
		/// Created in the constructor after ApplyLayout, with this form as its Owner.
		/// </summary>
		private DpiLayoutAdjuster dpiLayoutHelper;
		private IList<string> tabTitles = new List<string>()
		{
			"https://dl.alnoza.com/InstFiles/FreeAllDownload.exe",
			"https://dl.alnoza.com/InstFiles/FreeAllDownloadUpdater.exe",
			"https://dl.alnoza.com/InstFiles/RtmpDownloader.exe",
		};

		/// <summary>
		/// Filled once by the static constructor and shared by all instances.
		/// </summary>
		private static string[] DateFormatOptions;

		/// <summary>
		/// Starts as false.
		/// </summary>
		private bool _aset_auto_process = false;

		#endregion

		#region Dimension

		/// <summary>
		/// Starts as null.
		/// </summary>
		private IContainer components = null;
		private Button cancelButton;
		private Button _btn_cancel;
		private ToolTip ToolTipHelper;
		private Label appTitleLabel;
		private LinkLabel helpLink;
		private FolderBrowserDialog _fd_browse_dialog;
		private IconButton newVersionButton;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem resetMenuItem;
		private TabPage proxyPage;
		private TextBox proxyPasswordTextBox;
		private TextBox proxyUserTextBox;
		private TextBox proxyAddressTextBox;
		private TextBox proxyPortTextBox;
		private ComboBox proxyModeCombo;
		private LinkLabel websiteLink;
		private Label proxyPasswordLabel;
		private Label proxyUserLabel;
		private Label proxyAddressLabel;
		private Label _lba_password;
		private TabPage advancedPage;
		private CheckBox show3DFormatsCheck;
		private ComboBox LanguageCombo;
		private Label languageLabel;
		private Label proxyPortLabel;
		private Button testProxyButton;
		private CheckBox saveHistoryCheck;
		private Button sendLogReportButton;
		private Button openDiscordButton;
		private CheckBox screenReaderCheck;
		private Button openLogsFolderButton;
		private Label userLabel;
		private Label passwordLabel;
		private ComboBox logLevelComboBox;
		private Label logLevelLabel;
		private CheckBox enableLoggingCheckBox;
		private CheckBox debugModeCheck;
		private CheckBox autoDownloadCheck;
		private CheckBox autoPasteCheck;
		private TabPage tagsPage;
		private TextBox commentTextBox;
		private Label commentLabel;
		private CheckBox addArtworkCheck;
		private CheckBox currentYearCheck;
		private CheckBox autoCompleteTagsCheck;
		private CheckBox useTitleCheck;
		private CheckBox autoNumberTracksCheck;
		private TabPage fileNamePage;
		private IconButton moveDownButton;
		private IconButton moveUpButton;
		private Label TitleLabel;
		private Label listLeftLine;
		private Label listBottomLine;
		private Label listTopLine;
		private Label namePartsLabel;
		private ListView itemsListView;
		private ColumnHeader nameColumn;
		private TextBox suffixTextBox;
		private TextBox prefixTextBox;
		private Label prefixLabel;
		private CheckBox replaceUmlautsCheck;
		private CheckBox reverseEnumerationCheck;
		private CheckBox secondOptionCheckBox;
		private Label exampleLabel;
		private Label exampleNameLabel;
		private ComboBox separatorCombo;
		private Label suffixLabel;
		private Label separatorLabel;
		private Label themeLabel;
		private TabPage folderTab;
		private CheckBox convertCheck;
		private CheckBox m3uPlaylistCheck;
		private ComboBox videoQualityCombo;
		private CheckBox overwriteFilesCheck;
		private CheckBox saveOriginalFilesCheck;
		private TextBox folderTextBox;
		private Label outputFolderLabel;
		private CheckBox skipDownloadingCheck;
		private CheckBox iTunesPlaylistCheck;
		private Label outputFormatLabel;
		private Label videoQualityLabel;
		private SplitButton browseButton;
		private TabPage generalPage;
		private CheckBox fullDetectionCheck;
		private NumericUpDown _tnu__max_concurrent_downloads;
		private Label maxPlaylistVideosLabel;
		private CheckBox askAboutITunesCheck;
		private CheckBox enableSoundsCheck;
		private CheckBox askToPasteAddedUrlsCheck;
		private CheckBox askToPastePlaylistCheck;
		private CheckBox firefoxMenuCheck;
		private CheckBox ieMenuCheck;
		private CheckBox browserMenuCheck;
		private CheckBox shutDownCheck;
		private TabPage premiumPage;
		private TextBox activationKeyTextBox;
		private Label activationKeyLabel;
		private LinkLabel licenseLink;
		private NumericUpDown accelerationConnectionsUpDown;
		private Label connectionsLabel;
		private CheckBox accelerateEncodingCheckBox;
		private Label activationStatusLabel;
		private PictureBox encoderStatusPicture;
		private CheckBox acceleratedDownloadCheck;
		private LinkLabel accelerationHelpLink;
		private PictureBox gpuLogoPicture;
		private TabControl mainTabControl;
		private CheckBox simplePlaylistCheck;
		private CheckBox limitTo3ThreadsCheck;
		private NumericUpDown proxyConnectionsUpDown;
		private Label proxyConnectionsLabel;
		private Button drmInfoButton;
		private NumericUpDown maxTitleLengthUpDown;
		private CheckBox limitTitleCheck;
		private CheckBox fifoOrderCheck;
		private ComboBox DateFormatCombo;
		private Label dateFormatLabel;
		private ComboBox clearHistoryCombo;
		private Label clearHistoryLabel;
		private Label premiumNoteLabel;
		private Button activateButton;
		private CheckBox parseDMPlaylistsCheck;
		private CheckBox dnsCacheCheck;
		private Panel optionsPanel;
		private TabPage accountsPage;
		private TextBox accountPasswordTextBox;
		private TextBox accountLoginTextBox;
		private Label accountLoginLabel;
		private Label accountPasswordLabel;
		private ComboBox cookieSiteBox;
		private Label accountSiteLabel;
		private ComboBox OutputFormatCombo;
		private CheckBox minimizeToTrayCheck;
		private CheckBox retryFailedCheck;
		private ComboBox cookiePolicyBox;
		private CheckBox useCookiesCheck;
		private CheckBox createPlaylistFolderCheck;
		private CheckBox convertAfterDownloadCheck;
		private CheckBox downloadSubtitlesCheck;
		private ComboBox updateCheckCombo;
		private Label updateCheckLabel;
		private CheckBox lowPriorityConversionCheck;
		private NumericUpDown LimitUpDown;
		private Label maxSpeedLabel;
		private CheckBox saveCoverCheck;

		#endregion

		#region API

		/// <summary>
		/// Runs once, before the type is first used, so the eleven date format strings are the ones
		/// the string table returns at that moment. The shown code does not fill the array again.
		/// </summary>
		static OptionsForm()
		{
			DateFormatOptions = new string[]
			{
				StringTable.GetString(48042),
				StringTable.GetString(48066),
				StringTable.GetString(48086),
				StringTable.GetString(48110),
				StringTable.GetString(48130),
				StringTable.GetString(48154),
				StringTable.GetString(48178),
				StringTable.GetString(48198),
				StringTable.GetString(48222),
				StringTable.GetString(48242),
				StringTable.GetString(48266),
			};

			// This is called from the static constructor, so the delimiter choices are built once
			// per type, not once per form.
			BuildDelimiterChoices();
		}

		/// <summary>
		/// The parent is passed to the base constructor before any of this body runs.
		/// </summary>
		public OptionsForm(Form parent, IList<Preset> presets)
			: base(parent)
		{
			#region Init

			// The logger is named after the runtime type, so if a subclass instance is created
			// first, the shared logger takes the subclass name.
			if (logWriter == null)
				logWriter = Logger.GetLogger(GetType().Name);

			// The controls are created here, so every later step that touches controls, such as
			// ApplyLayout and filling the combo, must come after this call.
			InitializeComponent();
			ApplyLayout();

			// The helper is created after ApplyLayout and points back to this form through Owner.
			dpiLayoutHelper = new DpiLayoutAdjuster { Owner = this };

			// The list passed in by the caller is kept in the presets field.
			this.presets = presets;

			// The log levels are added before Init runs, so the combo already holds its items by
			// the time Init is called.
			logLevelComboBox.Items.AddRange(GetLogginLevels());

			Init();

			// The final layout pass runs after Init, so it works on controls that have already
			// been filled.
			InitializeLayout();

			#endregion
		}

		#endregion
	}
}
