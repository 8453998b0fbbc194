using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Windows asks for the window's size limits with WM_GETMINMAXINFO (0x24); OnGetMinMaxInfo
        /// answers, as HistoryForm and PlaylistForm do for theirs. WM_COPYDATA brings a second
        /// copy's command line.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x24)
                OnGetMinMaxInfo(m.HWnd, m.LParam);
            else if (m.Msg == 0x4A && ReceiveCommandLine((WinApi.COPYDATASTRUCT)m.GetLParam(typeof(WinApi.COPYDATASTRUCT))))
                m.Result = (IntPtr)1;
            else
                base.WndProc(ref m);
        }

        /// <summary>
        /// A second copy of the program sends the first one its command line (WM_COPYDATA, 0x4A,
        /// tagged 100: AppLauncher): its URLs are added as those of the first start are.
        /// </summary>
        private bool ReceiveCommandLine(WinApi.COPYDATASTRUCT data)
        {
            if (data.dwData != (IntPtr)100)
                return false;
            ProcessUrls(data.lpData, true, false, true, false, false);
            return true;
        }

        /// <summary>
        /// The language menu: English, the languages the company's site has pages in, and the one
        /// in use when it is none of these. Each item keeps its culture name in Tag, as
        /// UpdateMenuChecks reads it, and the one in use is checked.
        /// </summary>
        private void BuildLanguageMenu()
        {
            string current = Thread.CurrentThread.CurrentUICulture.Name;
            List<string> cultures = new List<string> { "en-US" };
            cultures.AddRange(LocaleUtils.CulturesSupportedOnSite);
            if (!cultures.Contains(current))
                cultures.Insert(0, current);
            languagesMenu.DropDownItems.Clear();
            foreach (string culture in cultures)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(CultureInfo.GetCultureInfo(culture).NativeName);
                item.Tag = culture;
                item.Checked = culture == current;
                item.Click += new EventHandler(OnPresetChosen);
                languagesMenu.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// With "minimize to the system tray" on, a minimized window leaves the taskbar for the
        /// tray icon; a click on the icon brings it back (RestoreOnLeftClick).
        /// </summary>
        private void OnMinimizedToTray(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized || !GetProvider().getBool(PreferenceKeys.MinimizeToSystemTray.ToString()))
                return;
            trayIcon.Visible = true;
            Hide();
        }

        /// <summary>
        /// Exit from a menu ends the program even when closing the window only hides it in the tray.
        /// </summary>
        private void OnExitClick(object sender, EventArgs e)
        {
            MinimizeToTray = false;
            Close();
        }
    }
}
