using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Facts about the system and the suite's programs installed on it.
    /// </summary>
    public static class SysUtils
    {
        /// <summary>
        /// Lets the system sleep again. Keeping it awake needs the Windows power API, which this
        /// build does not call, so the answer is the one Windows gives when the call fails: 0.
        /// </summary>
        public static int ActivateSystemSleep()
        {
            return 0;
        }

        /// <summary>
        /// Asks the system to stay awake while downloads run; see ActivateSystemSleep.
        /// </summary>
        public static int DeactivateSystemSleep()
        {
            return 0;
        }

        /// <summary>
        /// Turns off the click sound the embedded browser plays on navigation, for this program,
        /// through the browser's per-program feature switch in the registry.
        /// </summary>
        public static void DisableClickSounds()
        {
            string exe = Path.GetFileName(Application.ExecutablePath);
            Regedit.WriteValue(false, @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_DISABLE_NAVIGATION_SOUNDS", exe, 1);
        }

        /// <summary>
        /// The serial number of the volume that holds path. Reading it needs the Windows volume
        /// API, which this build does not call, so it is 0 as when that call fails.
        /// </summary>
        public static uint GetDiskSerialNumber(string path)
        {
            return 0;
        }

        /// <summary>
        /// The suite's programs that have a registry key under the suite's root.
        /// </summary>
        public static IList<Programs.ID> GetInstalledProgramms()
        {
            List<Programs.ID> result = new List<Programs.ID>();
            Regedit root = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, Programs.DVS_REG_ROOT, false);
            foreach (string name in root.GetSubkeyNames())
            {
                Programs.ID id = Programs.GetProgramID(name);
                if (id != Programs.ID.Unknown && id != Programs.ID.FreeStudio && !result.Contains(id))
                    result.Add(id);
            }
            root.Close();
            return result;
        }
    }

    public static class ProcUtils
    {
        /// <summary>
        /// Process names of download managers known to grab the program's downloads.
        /// </summary>
        private static readonly string[] thirdPartyProcesses = { "idman" };

        public static bool Is3rdPartyRunning()
        {
            foreach (string name in thirdPartyProcesses)
            {
                try
                {
                    if (Process.GetProcessesByName(name).Length > 0)
                        return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }
    }

    public static class Screens
    {
        public static Size GetCurerntScreenResolution(Screen screen)
        {
            return (screen ?? Screen.PrimaryScreen).Bounds.Size;
        }
    }

    public static class ClipBoardHelper
    {
        /// <summary>
        /// Puts text on the clipboard; an empty text clears it. From a thread that is not STA the
        /// work is done on a short-lived STA thread, as the clipboard requires.
        /// </summary>
        public static void SetClipboardText(string text)
        {
            if (System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.STA)
            {
                SetText(text);
                return;
            }
            Exception error = null;
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                try
                {
                    SetText(text);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw error;
        }

        private static void SetText(string text)
        {
            if (string.IsNullOrEmpty(text))
                Clipboard.Clear();
            else
                Clipboard.SetText(text);
        }
    }
}
