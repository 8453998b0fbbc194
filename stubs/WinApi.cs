// Stands in for WinApi, the program's P/Invoke wrapper around user32 (window messages, foreground
// window, clipboard viewer chain, cursor position) and the shell (opening a URL). What Windows Forms
// can do is done through it, for the windows of this process; for anything else each call answers as
// Windows does when the window or the thing asked for is absent.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    public static class WinApi
    {
        /// <summary>
        /// The data a WM_COPYDATA message carries: a tag, the byte count and the text.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        /// <summary>
        /// Delivers a WM_COPYDATA-style message to a window of this process and returns its result.
        /// A window that is not one of ours can't be reached, which Windows answers with 0.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref COPYDATASTRUCT data)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;

            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            try
            {
                Marshal.StructureToPtr(data, lParam, false);
                object[] args = { Message.Create(hWnd, msg, (IntPtr)wParam, lParam) };
                MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
                control.Invoke(new MethodInvoker(() => wndProc.Invoke(control, args)));
                return ((Message)args[0]).Result;
            }
            finally
            {
                Marshal.DestroyStructure(lParam, typeof(COPYDATASTRUCT));
                Marshal.FreeHGlobal(lParam);
            }
        }

        /// <summary>
        /// Brings a form of this process to the front; false when the handle is not one of ours.
        /// </summary>
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
                return false;
            form.Invoke(new MethodInvoker(() =>
            {
                if (form.WindowState == FormWindowState.Minimized)
                    form.WindowState = FormWindowState.Normal;
                form.Activate();
                form.BringToFront();
            }));
            return true;
        }

        /// <summary>
        /// Windows Forms has no clipboard viewer chain, so the window joins none and, as Windows
        /// does for a chain without other viewers, the next viewer is none.
        /// </summary>
        public static IntPtr SetClipboardViewer(IntPtr hWndNewViewer)
        {
            return IntPtr.Zero;
        }

        public static Point GetCursorPos()
        {
            return Cursor.Position;
        }

        public static DateTime GetTimeNow()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Opens the URL with the system's handler; false when nothing could open it.
        /// </summary>
        public static bool NavigateUrl(string url)
        {
            try
            {
                Process.Start(url);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
