using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using Microsoft.Win32;

namespace AlnoZa.AppFx
{
    public delegate bool AskAboutProxyLoginDelegate(ref bool rememberPassword, ref string userName, ref string password, string proxyServer);

    /// <summary>
    /// The main window of a program built on the framework. It knows the program (its id, title,
    /// registry key and properties), keeps the settings (a PropsProvider saved in the program's
    /// registry key), the language, the proxy and the subscription, checks for updates, and calls
    /// the program's hooks: Init loads the presets, the window's first showing runs the start-up
    /// check, closing saves the settings.
    /// </summary>
    public class DvsMain : LocalizableForm
    {
        public const string App_Title_PN = nameof(Defs.PN.AppTitle);
        protected const string App_TagsEditingEnabled_EN = nameof(Defs.PN.TagsEditingEnabled);

        /// <summary>
        /// Value of the suite's key holding the time of the last update check.
        /// </summary>
        public const string REGKEY_LAST_UPDTCHK = "LastUpdateCheck";

        private const int OneDayMs = 24 * 60 * 60 * 1000;
        private const int CheckUpdatesMonthly = 1;

        /// <summary>
        /// The proxy values, shared by the programs of the suite through its common key.
        /// </summary>
        private static readonly string[] ProxyKeys =
        {
            Defs.PN.ProxyAddress.ToString(), Defs.PN.ProxyPort.ToString(), Defs.PN.ProxyUserName.ToString(), Defs.PN.ProxyPassword.ToString(),
            Defs.PN.SystemProxyAddress.ToString(), Defs.PN.SystemProxyPort.ToString(), Defs.PN.SystemProxyUserName.ToString(), Defs.PN.SystemProxyPassword.ToString()
        };

        public static ILogWriter Log = Logger.GetLogger("DvsMain");

        /// <summary>
        /// The main window, for static code of the program.
        /// </summary>
        protected static DvsMain this_;

        protected readonly string Id;
        protected readonly string appAsmName;
        protected readonly string appRegKey;
        protected readonly Programs.ID legacyDvsProgId;
        protected readonly Programs.ID legacyBrareniaProgId;
        protected readonly string SAppFxSubDir = "AppFx";
        protected readonly string SAppFxName;
        protected readonly object AppFxSubDirKey;
        protected readonly string defaultOutputFolder;

        protected readonly PropMan propman = new PropMan();
        protected readonly ILocalizedFormList locMgr;
        protected readonly ThemeLoader themeLoader;
        protected readonly UpdateChecker updateChecker = new UpdateChecker();
        protected readonly System.Windows.Forms.Timer updateTimer = new System.Windows.Forms.Timer { Interval = OneDayMs };

        /// <summary>
        /// Set once the program is closing, so long work can stop.
        /// </summary>
        protected readonly ManualResetEvent appExitRequestedEvent = new ManualResetEvent(false);

        /// <summary>
        /// Held while the proxy settings change.
        /// </summary>
        protected readonly object setSystemProxyLocker = new object();

        /// <summary>
        /// Whether a subscription is active. No valid subscription is ever issued, so it stays false.
        /// </summary>
        protected bool m_bActivated;
        protected bool m_bRunningFirstTimeAfterInstallation;

        /// <summary>
        /// Set when a check changed the proxy, so items can be detected again through the new one.
        /// </summary>
        protected bool m_bProxyIsChanged;

        /// <summary>
        /// Set when the proxy asked for a login.
        /// </summary>
        protected bool bAuthRequired;
        protected bool bRememberPasswd;

        /// <summary>
        /// Set by the program when the premium offer is due; offers show nothing.
        /// </summary>
        protected bool m_bShowOfferScreen;
        protected bool PresetLoadErrorReported;

        /// <summary>
        /// Set by the program when an edition extender provides a main action.
        /// </summary>
        protected bool IsAppMode;

        private readonly PropsProvider provider;
        private readonly RegistryKey savedSettings;
        private SubscriptionMgr subscriptionManager;
        private Splash splash;

        public DvsMain()
        {
            this_ = this;
            Id = GetType().Assembly.GetName().Name;
            appAsmName = Id;
            appRegKey = Programs.DVS_REG_ROOT + Id;
            legacyDvsProgId = legacyBrareniaProgId = Programs.GetProgramID(Id);
            SAppFxName = Id;
            AppFxSubDirKey = SAppFxSubDir + @"\" + SAppFxName;
            defaultOutputFolder = FileUtils.GetMyVideoFolderPath();

            try
            {
                savedSettings = Registry.CurrentUser.OpenSubKey(appRegKey);
            }
            catch (Exception ex)
            {
                Log.Error("The settings can't be read: " + ex.Message);
            }
            m_bRunningFirstTimeAfterInstallation = savedSettings == null;
            provider = new PropsProvider(new RegistryPropsReader(savedSettings));
            kSingleton.settingsProvider = provider;
            provider.addStorableValue(Defs.CommonPN.UseProxy.ToString(), 0);
            foreach (string key in ProxyKeys)
                provider.addStorableValue(key, "");
            // English, the language of the program's own texts, unless the system names another one.
            string systemLanguage = Thread.CurrentThread.CurrentUICulture.Name;
            provider.addStorableValue(Defs.PN.AppCurLang.ToString(), systemLanguage != "" ? systemLanguage : "en");
            provider.set(Defs.PN.AppId.ToString(), (int)legacyDvsProgId);
            bRememberPasswd = provider.getString(Defs.PN.ProxyPassword.ToString()) != "";

            propman[App_Title_PN] = Programs.GetHumanName(Id);
            // The program's folder, ending with a separator (a test runner's base folder has none).
            propman[Defs.PN.AppPath.ToString()] = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + System.IO.Path.DirectorySeparatorChar;
            propman.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Id + ".props"));
            locMgr = new LocalizedFormList(provider, appRegKey);
            themeLoader = new ThemeLoader(this);
            updateChecker.Completed += OnUpdateCheckCompleted;
            updateTimer.Tick += (sender, e) => doStartupCheckForUpdates(true);
        }

        /// <summary>
        /// The window's layout adjuster, which ThemeManager takes; the program sets it.
        /// </summary>
        protected internal LayoutAdjusterBase LayoutAdjuster { get; set; }

        /// <summary>
        /// The window itself is the program's controller.
        /// </summary>
        protected DvsMain controller
        {
            get { return this; }
        }

        public IPropMan PropMan
        {
            get { return propman; }
        }

        /// <summary>
        /// The program's data folder, where its own copies of files like the presets are kept.
        /// </summary>
        protected string AppDataFolder
        {
            get { return FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, Id); }
        }

        #region Settings

        public PropsProvider GetProvider()
        {
            return provider;
        }

        protected IPropsSaveToHelper GetPropsSaver()
        {
            return provider;
        }

        /// <summary>
        /// Starts the framework's part of the program: marks the run as under way (the flag
        /// stays set if it ends unexpectedly), reads the subscription and loads the presets.
        /// </summary>
        protected void Init()
        {
            string suiteKey = Programs.GetRegKey(Programs.ID.FreeStudio);
            string crashFlag = Defs.PN.ProgramTerminatedUnexpectedly.ToString();
            if (Regedit.ReadInt(false, suiteKey, crashFlag, 0) != 0)
                Log.Warning("The previous run of the program ended unexpectedly.");
            Regedit.WriteValue(false, suiteKey, crashFlag, 1);
            ReadSubscriptionInfo();
            if (!LoadPresets())
                Log.Error("The presets could not be loaded.");
        }

        /// <summary>
        /// Loads the saved value of every setting registered so far.
        /// </summary>
        protected void InitProperties()
        {
            if (savedSettings != null)
                provider.ReadFrom(savedSettings);
        }

        /// <summary>
        /// Saves the settings: every registered one into the program's key, the log level into
        /// the logger's key (taking it into use), and switches to the language the options chose.
        /// </summary>
        protected virtual void WriteProviderValues()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(appRegKey))
                    provider.WriteTo(key);
            }
            catch (Exception ex)
            {
                Log.Error("The settings can't be saved: " + ex.Message);
            }
            if (provider.containsKey(Defs.PN.LogLevel.ToString()))
            {
                Logger.Level = provider.getInt(Defs.PN.LogLevel.ToString());
                Regedit.WriteValue(false, Programs.DVS_REG_ROOT + Defs.PN.Logger, Defs.PN.LogLevel.ToString(), Logger.Level);
            }
            string language = provider.getString(Defs.PN.AppCurLang.ToString());
            if (language != "" && language != locMgr.CurrentCulture)
            {
                locMgr.ApplyCultureForAll(language);
                locMgr.WriteCurrentCulture();
            }
        }

        /// <summary>
        /// The folder the settings name for output, or the default one.
        /// </summary>
        protected string getOutputFolder()
        {
            string folder = provider.getString(Defs.PN.OutputFolder.ToString());
            return folder != "" ? folder : defaultOutputFolder;
        }

        #endregion

        #region Start and end

        public void SetSplash(Splash splash)
        {
            this.splash = splash;
        }

        protected void CloseSplash()
        {
            if (splash != null)
            {
                splash.Close();
                splash = null;
            }
        }

        /// <summary>
        /// Whether everything the program needs is there; a false answer closes the window.
        /// </summary>
        protected virtual bool CheckForPrerequisites()
        {
            return true;
        }

        /// <summary>
        /// Makes the program's data folder, where the program keeps its copy of the presets.
        /// </summary>
        protected virtual bool LoadPresets()
        {
            try
            {
                System.IO.Directory.CreateDirectory(AppDataFolder);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("The data folder can't be made: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The checks once the window is up: the proxy, taken into use, then whether an update
        /// is due.
        /// </summary>
        protected virtual void doStartupCheck()
        {
            CheckProxy(true);
            UpdateProxySettings();
            doStartupCheckForUpdates(true);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (!CheckForPrerequisites())
            {
                Close();
                return;
            }
            if (!ThemeManager.Initialized)
                ThemeManager.Init(this);
            // The texts are set before the Load handlers, which may then change the layout.
            BeforeSetCulture();
            SetCulture(locMgr.CurrentCulture);
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            CloseSplash();
            doStartupCheck();
            updateTimer.Start();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            OnFormClosing(this, e);
        }

        /// <summary>
        /// Unless the close was cancelled: tells long work to stop and saves the settings.
        /// </summary>
        protected virtual void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.Cancel)
                return;
            appExitRequestedEvent.Set();
            updateTimer.Stop();
            WriteProviderValues();
        }

        /// <summary>
        /// Shown while the window waits for work on another thread; FinishWaitForSomeActions ends it.
        /// </summary>
        protected virtual void StartWaitForSomeActions()
        {
            Cursor = Cursors.WaitCursor;
        }

        protected virtual void FinishWaitForSomeActions()
        {
            Cursor = Cursors.Default;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                updateTimer.Dispose();
                if (savedSettings != null)
                    savedSettings.Close();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Program and language

        protected string GetAppTitle()
        {
            return propman[App_Title_PN];
        }

        protected string getAppTitleWithVersion()
        {
            return GetAppTitle() + " " + GetType().Assembly.GetName().Version;
        }

        protected string getAppTitleWithShortVersion()
        {
            return GetAppTitle() + " " + GetType().Assembly.GetName().Version.ToString(2);
        }

        protected bool isWindowVisible()
        {
            return Visible && WindowState != FormWindowState.Minimized;
        }

        /// <summary>
        /// The English text in the current language; the text itself when there is no translation.
        /// </summary>
        protected string tr(string text)
        {
            string translated = GetLocalizedString(text);
            return string.IsNullOrEmpty(translated) ? text : translated;
        }

        protected CultureInfo GetCultureInfo(string name)
        {
            try
            {
                return CultureInfo.GetCultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                return Thread.CurrentThread.CurrentUICulture;
            }
        }

        protected string GetCurrentCultureName()
        {
            return locMgr.CurrentCulture;
        }

        /// <summary>
        /// The language the dialogs opened from now on show.
        /// </summary>
        protected void SetDialogCulture(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>
        /// The language part of the company site's addresses for the culture: "de" for German,
        /// "" for English or a language the site lacks.
        /// </summary>
        protected string GetInternalLanguageCode(string culture)
        {
            return LocaleUtils.FormatDvsStringWithCultureName("{0}", culture, false, 0).TrimEnd('/');
        }

        /// <summary>
        /// The name of the presets profile, shipped beside the program with its "_default" copy.
        /// </summary>
        protected string GetProfileXmlFileName()
        {
            return "Presets.xml";
        }

        #endregion

        #region Proxy

        /// <summary>
        /// Asks the user for the login the proxy wants; false when none is given.
        /// </summary>
        protected virtual bool AskAboutProxyLogin(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer)
        {
            return false;
        }

        /// <summary>
        /// The proxy the settings name, or null when the program goes direct.
        /// </summary>
        protected virtual WebProxy GetWebProxy()
        {
            string address, user, password;
            int port;
            if (!ReadProxySettings(out address, out port, out user, out password))
                return null;
            WebProxy proxy = new WebProxy(FormatProxyHost(address), port);
            if (user != "")
                proxy.Credentials = new NetworkCredential(user, password);
            return proxy;
        }

        /// <summary>
        /// Takes the proxy of the settings into use for the program's web requests.
        /// </summary>
        protected virtual void UpdateProxySettings()
        {
            WebRequest.DefaultWebProxy = GetWebProxy();
        }

        /// <summary>
        /// "http://proxy.example:8080/" gives "proxy.example:8080".
        /// </summary>
        protected string FormatProxyHost(string address)
        {
            address = (address ?? "").Trim();
            int scheme = address.IndexOf("://", StringComparison.Ordinal);
            return (scheme >= 0 ? address.Substring(scheme + 3) : address).TrimEnd('/');
        }

        /// <summary>
        /// Checks that the proxy of the settings can be used: the system proxy's current address is
        /// taken into the settings, the proxy is asked, and when it wants a login the settings lack,
        /// the user is asked for one. With showWaitForm the check runs on another thread while the
        /// window waits. False when the proxy can't be reached or no working login was given.
        /// </summary>
        protected bool CheckProxy(bool showWaitForm)
        {
            if (!showWaitForm || !IsHandleCreated)
                return CheckProxyNow();

            bool result = true;
            Thread worker = new Thread(() =>
            {
                result = CheckProxyNow();
                BeginInvoke(new MethodInvoker(FinishWaitForSomeActions));
            }) { IsBackground = true };
            worker.Start();
            StartWaitForSomeActions();
            // The login question comes back to this thread, so it keeps handling messages.
            while (!worker.Join(50))
                Application.DoEvents();
            return result;
        }

        private bool CheckProxyNow()
        {
            string proxyMode = Defs.CommonPN.UseProxy.ToString();
            bool system = provider.getInt(proxyMode) == (int)NetUtils.ProxyConfiguration.SystemProxy;
            if (system)
                TakeSystemProxy();

            string address, user, password;
            int port;
            if (!ReadProxySettings(out address, out port, out user, out password))
            {
                bAuthRequired = false;
                return true;
            }
            int status = ProbeProxy(address, port, user, password);
            bAuthRequired = status == (int)HttpStatusCode.ProxyAuthenticationRequired;
            if (!bAuthRequired)
            {
                if (status < 0)
                    Log.Error("The proxy " + address + ":" + port + " can't be reached.");
                return status >= 0;
            }

            if (!AskAboutProxyLogin(ref bRememberPasswd, ref user, ref password, address + ":" + port))
                return false;
            lock (setSystemProxyLocker)
            {
                provider.set((system ? Defs.PN.SystemProxyUserName : Defs.PN.ProxyUserName).ToString(), user);
                provider.set((system ? Defs.PN.SystemProxyPassword : Defs.PN.ProxyPassword).ToString(),
                    ecdc.make(password, Defs.PN.ProxyPassword.ToString(), true));
                m_bProxyIsChanged = true;
            }
            status = ProbeProxy(address, port, user, password);
            bAuthRequired = status == (int)HttpStatusCode.ProxyAuthenticationRequired;
            return status >= 0 && !bAuthRequired;
        }

        /// <summary>
        /// Puts the address and port of the system's proxy into the settings.
        /// </summary>
        private void TakeSystemProxy()
        {
            Uri site = new Uri(DvsUrls.CompanyRootUrl);
            Uri proxy = WebRequest.GetSystemWebProxy().GetProxy(site);
            string address = proxy == null || proxy == site ? "" : proxy.Host;
            string port = address == "" ? "" : proxy.Port.ToString();
            lock (setSystemProxyLocker)
            {
                if (address == provider.getString(Defs.PN.SystemProxyAddress.ToString()) && port == provider.getString(Defs.PN.SystemProxyPort.ToString()))
                    return;
                provider.set(Defs.PN.SystemProxyAddress.ToString(), address);
                provider.set(Defs.PN.SystemProxyPort.ToString(), port);
                m_bProxyIsChanged = true;
            }
        }

        /// <summary>
        /// The proxy the settings name (the system's or the manual one), with the password
        /// decoded; false when the program goes direct.
        /// </summary>
        private bool ReadProxySettings(out string address, out int port, out string user, out string password)
        {
            NetUtils.ProxyConfiguration mode = (NetUtils.ProxyConfiguration)provider.getInt(Defs.CommonPN.UseProxy.ToString());
            bool system = mode == NetUtils.ProxyConfiguration.SystemProxy;
            address = provider.getString((system ? Defs.PN.SystemProxyAddress : Defs.PN.ProxyAddress).ToString());
            port = FormattingFunctions.StrToIntDef(provider.getString((system ? Defs.PN.SystemProxyPort : Defs.PN.ProxyPort).ToString()), WebDefs.kDefaultProxyPort);
            user = provider.getString((system ? Defs.PN.SystemProxyUserName : Defs.PN.ProxyUserName).ToString());
            password = ecdc.make(provider.getString((system ? Defs.PN.SystemProxyPassword : Defs.PN.ProxyPassword).ToString()), Defs.PN.ProxyPassword.ToString(), false) ?? "";
            return mode != NetUtils.ProxyConfiguration.NoProxy && address != "";
        }

        /// <summary>
        /// The HTTP status the proxy answers a request for the company site with, or -1 when it
        /// can't be reached.
        /// </summary>
        private int ProbeProxy(string address, int port, string user, string password)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(DvsUrls.CompanyRootUrl);
                request.Method = "HEAD";
                request.Timeout = 15000;
                request.Proxy = new WebProxy(FormatProxyHost(address), port);
                if (user != "")
                    request.Proxy.Credentials = new NetworkCredential(user, password);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    return (int)response.StatusCode;
            }
            catch (WebException ex)
            {
                using (HttpWebResponse response = ex.Response as HttpWebResponse)
                    return response != null ? (int)response.StatusCode : -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes the proxy settings into the suite's key, so its other programs use them too.
        /// </summary>
        protected void WriteProxySettingsToRegistry()
        {
            string suiteKey = Programs.GetRegKey(Programs.ID.FreeStudio);
            Regedit.WriteValue(false, suiteKey, Defs.CommonPN.UseProxy.ToString(), provider.getInt(Defs.CommonPN.UseProxy.ToString()));
            foreach (string key in ProxyKeys)
                Regedit.WriteValue(false, suiteKey, key, provider.getString(key));
        }

        /// <summary>
        /// Takes the proxy settings the suite's programs share, where its key has them.
        /// </summary>
        protected void ReadProxySettingsFromRegistry()
        {
            string suiteKey = Programs.GetRegKey(Programs.ID.FreeStudio);
            string proxyMode = Defs.CommonPN.UseProxy.ToString();
            lock (setSystemProxyLocker)
            {
                provider.set(proxyMode, Regedit.ReadInt(false, suiteKey, proxyMode, provider.getInt(proxyMode)));
                foreach (string key in ProxyKeys)
                    provider.set(key, Regedit.ReadString(false, suiteKey, key, provider.getString(key)));
            }
        }

        #endregion

        #region Updates

        /// <summary>
        /// Checks for a new version. A silent check runs only when one is due: at every start, or
        /// once a month when the options say so; a check that is not silent always runs and
        /// reports its result.
        /// </summary>
        protected void doStartupCheckForUpdates(bool silent)
        {
            string suiteKey = Programs.GetRegKey(Programs.ID.FreeStudio);
            if (silent && provider.getInt(Defs.PN.CheckForUpdatesIndex.ToString()) == CheckUpdatesMonthly)
            {
                DateTime last;
                if (DateTime.TryParse(Regedit.ReadString(false, suiteKey, REGKEY_LAST_UPDTCHK, ""), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out last)
                    && DateTime.Now < last.AddMonths(1))
                    return;
            }
            Regedit.WriteValue(false, suiteKey, REGKEY_LAST_UPDTCHK, DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            updateChecker.checkForUpdate(!silent, !silent);
        }

        private void OnUpdateCheckCompleted(UpdateCheckResult result, string newVersion, bool showResult)
        {
            provider.set(Defs.PN.CheckUpdateResult.ToString(), (int)result);
            if (!showResult && result != UpdateCheckResult.UpdateIsAvailable)
                return;
            if (InvokeRequired)
                BeginInvoke(new Action(() => OnUpdateCheckerComplete(result, newVersion)));
            else
                OnUpdateCheckerComplete(result, newVersion);
        }

        /// <summary>
        /// Reports the result of an update check the user asked for, or a new version.
        /// </summary>
        protected virtual void OnUpdateCheckerComplete(UpdateCheckResult result, string sNewVersion)
        {
            Log.Info("Update check: " + result + " " + sNewVersion);
        }

        #endregion

        #region Subscription, adverts, analytics

        protected SubscriptionMgr getSSManager()
        {
            return subscriptionManager ?? (subscriptionManager = new SubscriptionMgr());
        }

        /// <summary>
        /// Reads whether a subscription is active. Only the activation server issues one, and it
        /// accepts no key, so the program runs unactivated.
        /// </summary>
        protected void ReadSubscriptionInfo()
        {
            m_bActivated = false;
            provider.set(Defs.PN.IsActivated.ToString(), m_bActivated);
        }

        /// <summary>
        /// Fetches an advert from the ad service and has showBanner show it after delayMs. The
        /// ad service hands out none, so no banner is shown; an activated copy asks for none.
        /// </summary>
        protected void getBannerParamsAndShowBannerInThread(int delayMs)
        {
            if (m_bActivated)
                return;
            new Thread(() =>
            {
                AdsHelper.getAdsParams();
                AdsHelper.CommonAdsUrl link = AdsHelper.getRandomBannerLink();
                if (link != null)
                    showBanner(link, delayMs);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Shows the advert lnk in the window's banner; the window decides where.
        /// </summary>
        protected virtual void showBanner(AdsHelper.CommonAdsUrl lnk, int delayInMs = 100)
        {
        }

        protected string GetUpgradeLinkText()
        {
            return string.Format(AlnoZa.Resources.CommonStrings.IDS_BANNER_LINK_TEXT, "");
        }

        protected void OpenStorePage(object sender, EventArgs e)
        {
            if (NetUtils.OpenStoreUrl() != 0)
                Log.Error("The store page can't be opened.");
        }

        /// <summary>
        /// Would send a usage event to the analytics service; analytics send nothing.
        /// </summary>
        protected void sendDvsAnalyticsEvent(List<string> eventParts)
        {
            if (Log.IsDebugEnabled)
                Log.Debug("Analytics are off, not sent: " + string.Join("/", eventParts));
        }

        #endregion
    }
}
