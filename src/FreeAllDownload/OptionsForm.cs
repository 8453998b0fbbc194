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
		public event VoidDelegate ClearHistoryClicked;
		public event VoidDelegate ResetToDefaultsClicked;
		public event PerformRegistrationDelegate PerformRegistration;
		public event VoidDelegate InstallToolbar;
		#endregion

		#region

		private const string PrerequisiteCheckName = "PrerequisiteCheck";
		/// <summary>
		/// This value equals the number of section items declared below, one for each of the six.
		/// </summary>
		private const int MaxItemCount = 6;

		/// <summary>
		/// These are fixed RGB colours used when painting the list box and the highlight states.
		/// </summary>
		private Color COLOR_LIST_BOX_BACK_COLOR = Color.FromArgb(226, 227, 234);
		private Color COLOR_LISTBOX_BORDER = Color.FromArgb(171, 173, 179);
		private Color ErrorLabelColor = Color.FromArgb(227, 233, 239);
		private Color hoverBlueColor = Color.FromArgb(181, 207, 231);
		private Color accentBlueColor = Color.FromArgb(61, 123, 173);
		private Color selectedBlueColor = Color.FromArgb(183, 217, 237);

		private ListViewItem GeneralSectionItem;
		private ListViewItem VideoSectionItem;
		private ListViewItem SubtitleSectionItem;
		private ListViewItem FourthSectionItem;
		private ListViewItem FifthSectionItem;
		private ListViewItem AboutSectionItem;

		/// <summary>
		/// The form starts on the General tab unless something changes it before it is shown.
		/// </summary>
		private OptionsForm.TabType currentTab = OptionsForm.TabType.General;

		private static ILogWriter logWriter;

		private int _darea_height = 0;
		/// <summary>
		/// This is the default log level until a saved value replaces it.
		/// </summary>
		private int savedLogLevel = 5;

		/// <summary>
		/// The dictionary is static, so its contents are shared by every instance and last for the
		/// life of the process.
		/// </summary>
		private static IDictionary<string, string> _lang_codes = new Dictionary<string, string>();

		private IList<Preset> presets;

		/// <summary>
		/// This is static, so one stored height is shared by all instances.
		/// </summary>
		private static int _scroll_height;

		private DpiLayoutAdjuster dpiLayoutHelper;
		private IList<string> tabTitles = new List<string>()
		{
			"https://dl.alnoza.com/InstFiles/FreeAllDownload.exe",
			"https://dl.alnoza.com/InstFiles/FreeAllDownloadUpdater.exe",
			"https://dl.alnoza.com/InstFiles/RtmpDownloader.exe",
		};

		private static string[] DateFormatOptions;

		private bool _aset_auto_process = false;

		#endregion

		#region Dimension

		private IContainer components = null;
		private Button okButton;
		private Button _btn_cancel;
		private ToolTip ToolTipHelper;
		private Label hintLabel;
		private LinkLabel helpLink;
		private FolderBrowserDialog _fd_browse_dialog;
		private IconButton PrimaryIconButton;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem resetMenuItem;
		private TabPage generalPage;
		private TextBox pathTextBox;
		private TextBox nameTextBox;
		private TextBox valueTextBox;
		private TextBox filterTextBox;
		private ComboBox languageComboBox;
		private LinkLabel websiteLink;
		private Label pathLabel;
		private Label sizeLabel;
		private Label speedLabel;
		private Label _lba_password;
		private TabPage networkPage;
		private CheckBox enableProxyCheck;
		private ComboBox LanguageCombo;
		private Label proxyHostLabel;
		private Label proxyPortLabel;
		private Button testProxyButton;
		private CheckBox useAuthCheck;
		private Button ConfirmButton;
		/// <summary>
		/// The `new` modifier hides Form.CancelButton. Code that reaches this form through a Form
		/// reference gets the base property, not this field.
		/// </summary>
		private new Button CancelButton;
		private CheckBox autoConnectCheck;
		private Button addRuleButton;
		private Label userLabel;
		private Label passwordLabel;
		private ComboBox logLevelComboBox;
		private Label logLevelLabel;
		private CheckBox enableLoggingCheckBox;
		private CheckBox debugModeCheck;
		private CheckBox trayIconCheck;
		private CheckBox startupCheck;
		private TabPage advancedPage;
		private TextBox cacheFolderBox;
		private Label cacheFolderLabel;
		private CheckBox cacheEnabledCheck;
		private CheckBox compressCheck;
		private CheckBox keepHistoryCheck;
		private CheckBox notifyCheck;
		private CheckBox sleepCheck;
		private TabPage pluginsPage;
		private IconButton SecondaryIconButton;
		private IconButton TertiaryIconButton;
		private Label TitleLabel;
		private Label DescriptionLabel;
		private Label FooterLabel;
		private Label HintLabel;
		private Label pluginListLabel;
		private ListView itemsListView;
		private ColumnHeader nameColumn;
		private TextBox pluginUrlBox;
		private TextBox pluginPathBox;
		private Label pluginPathLabel;
		private CheckBox pluginEnabledCheck;
		private CheckBox firstOptionCheckBox;
		private CheckBox secondOptionCheckBox;
		private Label updateLabel;
		private Label channelLabel;
		private ComboBox PresetCombo;
		private Label intervalLabel;
		private Label languageLabel;
		private Label themeLabel;
		private TabPage folderTab;
		private CheckBox darkModeCheck;
		private CheckBox animationsCheck;
		private ComboBox AdvancedPresetCombo;
		private CheckBox thirdOptionCheckBox;
		private CheckBox roundedCornersCheck;
		private TextBox folderTextBox;
		private Label fontSizeLabel;
		private CheckBox fourthOptionCheckBox;
		private CheckBox largeIconsCheck;
		private Label iconSizeLabel;
		private Label opacityLabel;
		private SplitButton applyButton;
		private TabPage shortcutsPage;
		private CheckBox globalHotkeyCheck;
		private NumericUpDown _tnu__max_concurrent_downloads;
		private Label ConcurrencyLabel;
		private CheckBox ctrlModifierCheck;
		private CheckBox altModifierCheck;
		private CheckBox shiftModifierCheck;
		private CheckBox winModifierCheck;
		private CheckBox AutoStartCheck;
		private CheckBox KeepSourceCheck;
		private CheckBox mediaKeysCheck;
		private CheckBox numLockCheck;
		private TabPage aboutPage;
		private TextBox activationKeyTextBox;
		private Label copyrightLabel;
		private LinkLabel licenseLink;
		private NumericUpDown accelerationConnectionsUpDown;
		private Label RetryCountLabel;
		private CheckBox accelerateEncodingCheckBox;
		private Label donateLabel;
		private PictureBox encoderStatusPicture;
		private CheckBox betaChannelCheck;
		private LinkLabel accelerationHelpLink;
		private PictureBox bannerPicture;
		private TabControl mainTabControl;
		private CheckBox minimizeToTrayCheck;
		private CheckBox closeToTrayCheck;
		private NumericUpDown TimeoutUpDown;
		private Label TimeoutLabel;
		private Button resetNetworkButton;
		private NumericUpDown BufferSizeUpDown;
		private CheckBox UseProxyCheck;
		private CheckBox resumeCheck;
		private ComboBox DateFormatCombo;
		private Label proxyProtocolLabel;
		private ComboBox ProxyTypeCombo;
		private Label ProxyTypeLabel;
		private Label hostLabel;
		private Button activateButton;
		private CheckBox ipv6Check;
		private CheckBox dnsCacheCheck;
		private Panel optionsPanel;
		private TabPage logTab;
		private TextBox scheduleStartBox;
		private TextBox logTextBox;
		private Label scheduleStartLabel;
		private Label scheduleEndLabel;
		private ComboBox cookieSiteBox;
		private Label scheduleDayLabel;
		private ComboBox OutputFormatCombo;
		private CheckBox scheduleEnabledCheck;
		private CheckBox scheduleRepeatCheck;
		private ComboBox cookiePolicyBox;
		private CheckBox ShowTooltipsCheck;
		private CheckBox holidayCheck;
		private CheckBox nightOnlyCheck;
		private CheckBox idleOnlyCheck;
		private ComboBox idleTimeComboBox;
		private Label idleTimeLabel;
		private CheckBox shutdownAfterCheck;
		private NumericUpDown LimitUpDown;
		private Label shutdownDelayLabel;
		private CheckBox wakeOnScheduleCheck;

		#endregion

		#region API

		/// <summary>
		/// This runs once per process, before the first instance is built. The date-format strings
		/// are therefore looked up only once, and every form shares the same array.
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

			// This runs after DateFormatOptions is assigned, so it sees a filled array.
			BuildDelimiterChoices();
		}

		public OptionsForm(Form parent, IList<Preset> presets)
			: base(parent)
		{
			#region Init

			// The logger is static and created only once, by the first instance, so every later
			// instance shares it. It is named after the runtime type of that first instance.
			if (logWriter == null)
				logWriter = Logger.GetLogger(GetType().Name);

			// The designer controls must exist before the DPI adjuster and the steps below touch
			// them, so this call comes first.
			InitializeComponent();
			ApplyLayout();

			// This is built once the controls exist so it can adjust their layout for the current
			// DPI.
			dpiLayoutHelper = new DpiLayoutAdjuster { Owner = this };

			// The list reference is kept rather than copied, so changes the caller makes to it
			// later are visible to this form.
			this.presets = presets;

			// The log-level choices are filled in before Init and InitializeLayout run, so those
			// steps see a populated list.
			logLevelComboBox.Items.AddRange(GetLogginLevels());

			Init();

			InitializeLayout();

			#endregion
		}

		#endregion
	}
}
