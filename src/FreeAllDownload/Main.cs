/*
 * A WinForms main window that derives from DvsMain and holds the download state, helper objects,
 * dialogs, menus and controls used by the rest of the partial class. The one method here runs a
 * registry-driven check on a file whose path is stored in the registry. It compares that file's
 * version with a reference version, which is either this executable's own file version or a value
 * stored under Programs.DVS_REG_ROOT. Depending on that result, it either starts the file and ends
 * this process, or deletes the file and a related registry value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.SlibPinv;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// 24 × 60 × 60 × 1000 = 86,400,000 ms. It is typed long, so an int multiplied by it is
        /// widened and the arithmetic is done in 64 bits.
        /// </summary>
        private const long OneDayMilliseconds = 86400000L;

        private const int minConnections = 1;

        /// <summary>
        /// 3 × 3600 × 1000 = 10,800,000 ms. This is well below int.MaxValue (about 2.1 billion), so
        /// it fits in an int.
        /// </summary>
        private const int threeHoursMilliseconds = 10800000;

        private const int LongDurationThreshold = 1200;

        /// <summary>
        /// These statics have no initializer on the declaration. They read as 0, or null for the
        /// strings, until something assigns them, and one value is shared by every Main instance.
        /// </summary>
        public static int DEFAULT_NR_OF_CONNECTIONS;

        public static int DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION;

        public static int MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;

        public static int DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST;

        public static int NR_OF_CONNECTIONS_IF_AVG_RUNNING;

        public static int DEFAULT_MAX_TITLE_SIZE;

        public static int DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY;

        public static string SUBSCRIPTION_PRICE;

        public static string DEFAULT_DATE_FORMAT;

        public static string DownloadListFileName;

        private static readonly string PresetLabelFormat;

        private static string PublicKey;

        private static BrowserType selectedBrowser;

        private AlnoZa.VideoUtils.MediaConverter converter;

        private VideoDownloadHelper downloadHelper;

        private VideoDownloadHelper audioHelper;

        private PlaylistParser playlistParser;

        private IMediaTagsWriter tagsWriter;

        private IAppExtender appExtender;

        private PlaylistForm playlistForm;

        private AVGDialogForm aboutDialog;

        private OptionsForm optionsForm;

        private TagsFormAdvanced tagsFormAdvanced;

        private GettingTagsForm gettingTagsForm;

        private PleaseWaitForm progressForm;

        private ConfigurePopularListForm popularListForm;

        private DownloadWorker workerState;

        private Thread workerThread;

        private WebProxy proxy;

        private int connectionCountCap;

        private int InfoSlots;

        private int maxConnectionsWithAcceleration;

        private int ContentSlots;

        private int ConnectionCount;

        private string ProfileValue;

        private string AppRoamingPath;

        private Downloads2.ConnectionMode CurrentMode;

        private bool bannerShown;

        private bool hasPendingItems;

        private object itemsLock;

        private object playlistFormLock;

        private object pendingConversionState;

        /// <summary>
        /// As ManualResetEvent instances, these stay signaled after Set and release every waiting
        /// thread until Reset is called. One Set therefore wakes all waiters, not just one.
        /// </summary>
        private ManualResetEvent pauseEvent;

        private ManualResetEvent cancelEvent;

        private IntPtr windowHandle;

        private bool isLoaded;

        private bool MinimizeToTray;

        private PresetCollection presetCollection;

        private PresetCollection presets;

        private YouTubeDownloadQueue.DownloadListStore downloadQueue;

        private HistoryForm historyForm;

        private IList<DliItem> queuedItems;

        private IList<DliItem> activeItems;

        private StreamSorting.StreamComparer ViewStateHolder;

        private Random random;

        private ToolStripMenuItem audioMenuItem;

        private ToolStripMenuItem subtitleMenuItem;

        private M3U playlist;

        private int completedCount;

        private int nextFileIndex;

        public static string s_sExtraDebugFileName;

        public static string s_sTestLogFileName;

        public static int MaximizedModeMaxWidth;

        public static int MaximizedModeLeft;

        public static int DefaultHeight;

        private List<DliItem> completedItems;

        private List<DliItem> processedItems;

        private object syncLock2;

        private object itunesLock;

        private static Dictionary<ulong, int> progressByKey;

        private bool accelerationEnabled;

        private bool isAcceleratedMode;

        private System.Windows.Forms.Timer idleTimer;

        private WebBanner webBanner;

        private StartupControl startupControl;

        private DownloadInstallHelper downloadHelper2;

        public string m_sUrlFromTheCommandLine;

        private string dataFileName;

        private bool isClosing;

        private int retryCount2;

        /// <summary>
        /// Marked volatile, so a thread reading this reference sees the latest value written by
        /// another thread rather than a cached copy.
        /// </summary>
        private volatile object syncLock;

        private bool adsLoaded;

        private bool signatureFailed;

        private StatMgr statManager;

        private string lastStatusText;

        private DateTime lastCheckTime;

        private object cachedState;

        private static int extraDebugLineCount;

        private static PerformanceCounter cpuCounter;

        private int retryCount;

        private string CurrentBannerUrl;

        private object workerToken;

        private static string dailymotionLabelText;

        private static string defaultLabelText;

        private static string nicoVideoLabelText;

        private static string instagramLabelText;

        private static string coubLabelText;

        private static bool activationPending;

        private IContainer components;

        private DataGridViewTextBoxColumn nameColumn;

        private DataGridViewTextBoxColumn sizeColumn;

        private DataGridViewTextBoxColumn urlColumn;

        private DataGridViewTextBoxColumn statusColumn;

        private DataGridViewTextBoxColumn pathColumn;

        private DataGridViewTextBoxColumn durationColumn;

        private DataGridViewTextBoxColumn formatColumn;

        private ContextMenuStrip listContextMenu;

        private ToolStripMenuItem menuAddItem;

        private ToolStripMenuItem menuDelete;

        private ToolStripMenuItem menuResume;

        private ToolStripSeparator menuSeparator01;

        private ToolStripMenuItem menuRemove;

        private ToolStripMenuItem filterMenuItem;

        private ToolStripMenuItem menuDownloadAgain;

        private ComboBox presetComboBox;

        private ToolStripMenuItem selectAllMenuItem;

        private ToolStripSeparator menuSeparator02;

        private ToolStripMenuItem menuOpenFolder;

        private Button actionButton2;

        private ToolStripSeparator menuSeparator03;

        private ToolStripMenuItem menuPresets;

        private ToolStripMenuItem saveMenuItem;

        private ToolStripSeparator menuSeparator04;

        private ToolStripSeparator menuSeparator05;

        private SaveFileDialog exportSaveDialog;

        private OpenFileDialog importOpenDialog;

        private ToolStripSeparator menuSeparator06;

        private ToolStripMenuItem menuPause;

        private ToolStripMenuItem aboutMenuItem;

        private ToolStripMenuItem updateMenuItem;

        private ToolStripMenuItem exitMenuItem;

        private ToolTip mainToolTip;

        private Button actionButton;

        private ToolStripMenuItem openOptionsMenuItem;

        private ToolStripMenuItem languageMenuItem;

        private ToolStripMenuItem proxyMenuItem;

        private ToolStripMenuItem activateMenuItem;

        private ToolStripMenuItem historyMenuItem;

        private ToolStripMenuItem presetMenuItem;

        private ToolStripMenuItem clearMenuItem;

        private ToolStripMenuItem playlistMenuItem;

        private ToolStripMenuItem autoDownloadMenuItem;

        private ToolStripMenuItem shutDownMenuItem;

        private ToolStripMenuItem viewMenuItem;

        private ToolStripMenuItem menuPlay;

        private ToolStripSeparator menuSeparator07;

        private ToolStripMenuItem registerMenuItem;

        private ToolStripSeparator menuSeparator08;

        private ToolStripMenuItem supportMenuItem;

        private ToolStripMenuItem feedbackMenuItem;

        private ToolStripMenuItem checkUpdateMenuItem;

        private ToolStripMenuItem websiteMenuItem;

        private ToolStripMenuItem donateMenuItem;

        private ToolStripMenuItem privacyMenuItem;

        private ToolStripMenuItem licenseMenuItem;

        private ToolStripMenuItem creditsMenuItem;

        private ToolStripMenuItem logMenuItem;

        private ToolStripMenuItem debugMenuItem;

        private ToolStripMenuItem resetMenuItem;

        private ToolStripSeparator menuSeparator09;

        private ToolStripSeparator menuSeparator10;

        private ToolStripSeparator menuSeparator11;

        private ToolStripMenuItem trayMenuItem;

        private ToolStripMenuItem trayShowMenuItem;

        private ToolStripMenuItem trayExitMenuItem;

        private Dl2View downloadView;

        private ToolStripMenuItem menuStart;

        private MenuStrip mainMenuStrip;

        private ToolStripSeparator menuSeparator12;

        private ToolStripMenuItem editMenuItem;

        private ToolStripSeparator menuSeparator13;

        private ToolStripSeparator menuSeparator14;

        private ToolStripSeparator menuSeparator15;

        private ToolStripMenuItem downloadMenuItem;

        private ToolStripSeparator menuSeparator16;

        private ToolStripMenuItem languagesMenu;

        private ToolStripSeparator menuSeparator17;

        private ToolStripMenuItem pauseMenuItem;

        private ToolStripSeparator menuSeparator18;

        private ToolStripMenuItem resumeMenuItem;

        private LinkLabel TopLinkLabel;

        private ContextMenuStrip contextMenu;

        private Label statusLabel5;

        private Label statusLabel4;

        private ToolStripMenuItem menuRepeat;

        private Button addButton;

        private Panel linksPanel;

        private LinkLabel FooterLinkLabel;

        private Label statusLabel;

        private ToolStripMenuItem menuStop;

        private ToolStripMenuItem fitMenuItem;

        private ToolStripSeparator menuSeparator19;

        private ToolStripMenuItem popularMenu;

        private ToolStripMenuItem recentFileMenuItem;

        private ToolStripMenuItem clearRecentMenuItem;

        private ToolStripMenuItem showLogMenuItem;

        private ToolStripMenuItem showStatsMenuItem;

        private ToolStripMenuItem refreshMenuItem;

        private ToolStripMenuItem sortByNameMenuItem;

        private System.Windows.Forms.Timer addTimer;

        private ToolStripSeparator menuSeparator20;

        private ToolStripSeparator menuSeparator21;

        private ToolStripMenuItem optionsMenuItem;

        private IconButton AddIconButton;

        private IconButton RemoveIconButton;

        private IconButton SettingsIconButton;

        private ToolStripMenuItem menuRetryFailed;

        private ToolStripMenuItem stopMenuItem;

        private ToolStripMenuItem restartMenuItem;

        private ToolStripMenuItem pauseAllMenuItem;

        private ToolStripSeparator menuSeparator22;

        private ToolStripMenuItem resumeAllMenuItem;

        private ToolStripMenuItem cancelAllMenuItem;

        private ToolStripMenuItem retryMenuItem;

        private ToolStripMenuItem skipMenuItem;

        private ToolStripSeparator menuSeparator23;

        private ToolStripMenuItem moveUpMenuItem;

        private ToolStripMenuItem moveDownMenuItem;

        private ToolStripMenuItem copyMenuItem;

        private ToolStripMenuItem pasteMenuItem;

        private ToolStripMenuItem cutMenuItem;

        private ToolStripMenuItem undoMenuItem;

        private ToolStripMenuItem redoMenuItem;

        private ToolStripMenuItem findMenuItem;

        private ToolStripMenuItem replaceMenuItem;

        private ToolStripMenuItem gotoMenuItem;

        private ToolStripMenuItem bookmarkMenuItem;

        private IconButton downloadButton;

        private System.Windows.Forms.Timer historyTimer;

        private ToolStripMenuItem downloadStatusMenuItem;

        private System.Windows.Forms.Timer refreshTimer;

        private ToolStripMenuItem exportListMenuItem;

        private ToolStripMenuItem importListMenuItem;

        private ToolStripSeparator menuSeparator24;

        private ToolStripMenuItem printMenuItem;

        private ToolStripMenuItem emailMenuItem;

        private ToolStripMenuItem shareMenuItem;

        private ToolStripMenuItem reportMenuItem;

        private ToolStripMenuItem screenshotMenuItem;

        private ToolStripSeparator menuSeparator25;

        private LinkLabel HelpLinkLabel;

        private ToolStripSeparator popularSeparator;

        private ToolStripMenuItem configurePopularMenuItem;

        private System.Windows.Forms.Timer statusTimer;

        private ToolStripMenuItem notifyMenuItem;

        private NotifyIcon trayIcon;

        private ContextMenuStrip trayContextMenu;

        private ToolStripMenuItem notifyShowMenuItem;

        private ToolStripMenuItem menuOutputFolder;

        private Panel headerPanel;

        private Label statusLabel2;

        private PictureBox iconPictureBox;

        private Label statusLabel3;

        private AdvancedProgressBar progressBar;

        private ContextMenuStrip progressContextMenu;

        private ToolStripMenuItem progressCopyMenuItem;

        private ToolStripMenuItem progressOpenMenuItem;

        private ToolStripMenuItem progressFolderMenuItem;

        private System.Windows.Forms.Timer CloseTimer;

        private ToolStripSeparator menuSeparator27;

        private ToolStripMenuItem pasteUrlMenuItem;

        private ToolStripMenuItem downloadAllMenuItem;

        private ToolStripMenuItem removeAllMenuItem;

        private ToolStripMenuItem clearCompletedMenuItem;

        private LinkLabel updateLinkLabel;

        private ToolStripMenuItem toolsMenuItem;

        private ToolStripMenuItem helpMenuItem;

        /// <summary>
        /// NoInlining stops the JIT from copying this body into its callers, so the method keeps
        /// its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckAndRepairRegistry()
        {
            // Reads a file path from the FreeStudio registry key, using the value name from
            // string-table entry 474 and a null default. The rest of the method acts on the file
            // at that path.
            string text = Regedit.ReadString(false, Programs.GetRegKey(Programs.ID.FreeStudio), StringTable.StringTable.Lookup(474), null);
            // File.Exists returns false for a null, empty or missing path. In that case the method
            // returns at once, so nothing is launched, deleted or logged.
            if (!File.Exists(text))
            {
                return;
            }

            // Lists the subkeys of DVS_REG_ROOT under the current user. bFFMPEGExists is true only
            // when one of them matches the name from entry 512.
            Regedit regedit = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, Programs.DVS_REG_ROOT, false);
            regedit.Open(false);
            bool bFFMPEGExists = regedit.GetSubkeyNames().Contains(StringTable.StringTable.Lookup(512));
            bool bSingleProgram = false;
            // The installed-program list is fetched only when that subkey is absent.
            // bSingleProgram is true only for a non-null list with exactly one entry; a null list
            // counts as not single.
            if (!bFFMPEGExists)
            {
                IList<Programs.ID> installedProgramms = SysUtils.GetInstalledProgramms();
                bSingleProgram = installedProgramms != null && installedProgramms.Count == 1;
            }

            // FileVersion comes from the file's version resource and may be null or empty.
            // string.Concat treats null as empty, so the log line then holds only the prefix.
            string value = FileVersionInfo.GetVersionInfo(text).FileVersion;
            DvsMain.Log.Debug(string.Concat(StringTable.StringTable.Lookup(536), value));

            Version ver = null;
            // With an empty version, ver stays null, which later rules out a launch in the
            // comparison branch. Text that is not in the major.minor[.build[.revision]] form makes
            // the Version constructor throw, and nothing here catches that.
            if (!string.IsNullOrEmpty(value))
            {
                ver = new Version(value);
            }

            string text2;
            // text2 is the reference version. When this is the only installed program, it is this
            // executable's own file version. Otherwise it is read from DVS_REG_ROOT under entry
            // 580, and it is null if that value is absent.
            if (bSingleProgram)
            {
                text2 = FileVersionInfo.GetVersionInfo(Application.ExecutablePath).FileVersion;
            }
            else
            {
                text2 = Regedit.ReadString(true, Programs.DVS_REG_ROOT, StringTable.StringTable.Lookup(580), null);
            }

            bool bLaunch;
            // With neither the subkey nor a single installed program, the file is launched with no
            // version comparison at all.
            if (!bFFMPEGExists && !bSingleProgram)
            {
                bLaunch = true;
            }
            else
            {
                bLaunch = ver != null && text2 != null && ver > new Version(text2);
            }

            if (bLaunch)
            {
                // On success, Environment.Exit ends this process, so the deletion steps below
                // never run. If Start throws, the message is logged and the method returns,
                // leaving both the file and the registry value in place.
                try
                {
                    Process process = new Process();
                    process.StartInfo.FileName = text;
                    process.Start();
                    // Exit code 0 ends every thread of this process at once, including any
                    // download worker that has already started.
                    Environment.Exit(0);
                }
                catch (Exception ex)
                {
                    // Reached only when Start or Exit throws. The message is appended to the
                    // string-table prefix from entry 598.
                    DvsMain.Log.Debug(string.Concat(StringTable.StringTable.Lookup(598), ex.Message));
                }
                return;
            }

            try
            {
                // Reached when no launch is due. File.Delete does not throw for a path that has
                // vanished since the earlier check. Other failures, such as a locked file or
                // denied access, are swallowed, so the method carries on to the registry step.
                File.Delete(text);
            }
            catch
            {
            }

            try
            {
                // Reopens the same FreeStudio key that the path was read from, this time with
                // Open(true). The value named by entry 646 is deleted only if Open returns true,
                // and any exception is swallowed, so this step never stops the caller.
                Regedit regedit2 = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, Programs.GetRegKey(Programs.ID.FreeStudio), false);
                if (regedit2.Open(true))
                {
                    regedit2.DeleteValue(StringTable.StringTable.Lookup(646), false);
                }
            }
            catch
            {
            }
        }
    }
}
