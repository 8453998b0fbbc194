// Stands in for WinApiGraphics, the P/Invoke wrapper around the user32 monitor functions
// (MonitorFromWindow, GetMonitorInfo), and for the user32 structures MINMAXINFO and POINT that the
// forms edit when Windows asks for their size limits. Monitors are the screens Windows Forms knows
// (Screen.AllScreens); a monitor handle is a screen's position in that list plus one, and a handle
// that names no screen is answered as Windows answers an invalid one.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    }

    public static class WinApiGraphics
    {
        public const uint MONITOR_DEFAULTTONULL = 0;
        public const uint MONITORINFOF_PRIMARY = 1;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(Rectangle r)
            {
                Left = r.Left;
                Top = r.Top;
                Right = r.Right;
                Bottom = r.Bottom;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        /// <summary>
        /// The monitor that holds the window (or, unless flags is MONITOR_DEFAULTTONULL, the nearest
        /// one); zero when the handle is not a window of this process.
        /// </summary>
        public static IntPtr MonitorFromWindow(IntPtr hwnd, uint flags)
        {
            Control control = Control.FromHandle(hwnd);
            if (control == null)
                return IntPtr.Zero;
            Screen screen = Screen.FromControl(control);
            if (flags == MONITOR_DEFAULTTONULL && !screen.Bounds.IntersectsWith(control.Bounds))
                return IntPtr.Zero;
            return (IntPtr)(Array.FindIndex(Screen.AllScreens, s => s.Bounds == screen.Bounds) + 1);
        }

        public static bool GetMonitorInfo(IntPtr monitor, ref MONITORINFO info)
        {
            Screen[] screens = Screen.AllScreens;
            int index = monitor.ToInt32() - 1;
            if (index < 0 || index >= screens.Length)
                return false;
            info.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            info.rcMonitor = new RECT(screens[index].Bounds);
            info.rcWork = new RECT(screens[index].WorkingArea);
            info.dwFlags = screens[index].Primary ? MONITORINFOF_PRIMARY : 0;
            return true;
        }
    }
}
