using System;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace AlnoZa.Utils
{
    public enum BrowserType
    {
        NoValue,
        IEBrowser,
        Firefox,
        Chrome
    }

    /// <summary>
    /// Internet Explorer's cookie setting for Internet sites, read from the registry.
    /// </summary>
    public static class IEBrowser
    {
        public static bool CookiesEnabled
        {
            get
            {
                // Action 1A10 of zone 3 (Internet) is the cookie policy; 3 means blocked.
                int policy = Regedit.ReadInt(false, @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\3", "1A10", 0);
                return policy != 3;
            }
        }
    }

    /// <summary>
    /// Firefox's cookie setting, read from the prefs.js of each profile.
    /// </summary>
    public static class FirefoxBrowser
    {
        public static bool CookiesEnabled
        {
            get
            {
                string profiles = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla"), Path.Combine("Firefox", "Profiles"));
                try
                {
                    if (!Directory.Exists(profiles))
                        return true;
                    foreach (string profile in Directory.GetDirectories(profiles))
                    {
                        string prefs = Path.Combine(profile, "prefs.js");
                        // cookieBehavior 2 rejects all cookies.
                        if (File.Exists(prefs) && Regex.IsMatch(File.ReadAllText(prefs), "\"network\\.cookie\\.cookieBehavior\",\\s*2\\s*\\)"))
                            return false;
                    }
                }
                catch (Exception)
                {
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Chrome's cookie setting, read from the default profile's Preferences file.
    /// </summary>
    public static class ChromeBrowser
    {
        public static bool CookiesEnabled
        {
            get
            {
                string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string prefs = Path.Combine(Path.Combine(Path.Combine(Path.Combine(local, "Google"), "Chrome"), Path.Combine("User Data", "Default")), "Preferences");
                try
                {
                    // A default cookie setting of 2 blocks all cookies.
                    if (File.Exists(prefs) && Regex.IsMatch(File.ReadAllText(prefs), "\"default_content_setting_values\"\\s*:\\s*\\{[^}]*\"cookies\"\\s*:\\s*2"))
                        return false;
                }
                catch (Exception)
                {
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Adds the program to, or removes it from, a browser's context menu.
    /// </summary>
    public static class BrowserHelper
    {
        private const string IEMenuExtKey = @"Software\Microsoft\Internet Explorer\MenuExt";
        private static ILogWriter log;

        public static void SetLogger(ILogWriter logger)
        {
            log = logger;
        }

        /// <summary>
        /// Internet Explorer takes a menu entry from the registry: its name is the program's name
        /// and its value the page that hands the link to the program. Other browsers need an
        /// add-on, so for them nothing changes and false is returned.
        /// </summary>
        public static bool AddOrRemoveToBrowserCtxMenu(BrowserType browser, string assemblyName, bool add)
        {
            if (browser != BrowserType.IEBrowser)
            {
                if (log != null && log.IsInfoEnabled)
                    log.Info("No context menu entry can be set for " + browser);
                return false;
            }
            string entry = IEMenuExtKey + @"\" + Programs.GetHumanName(assemblyName);
            try
            {
                if (add)
                {
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(entry))
                    {
                        key.SetValue("", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName + ".htm"));
                        // 0x22: shown for links and for selected text.
                        key.SetValue("Contexts", 0x22, RegistryValueKind.DWord);
                    }
                }
                else
                {
                    Registry.CurrentUser.DeleteSubKeyTree(entry, false);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (log != null && log.IsErrorEnabled)
                    log.Error("Browser context menu entry not changed: " + ex.Message);
                return false;
            }
        }
    }
}
