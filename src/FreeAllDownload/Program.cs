using System;

namespace FreeAllDownload
{
    /// <summary>
    /// The program's entry point. The main form class is itself named Main, so the entry sits in
    /// its own class and hands over to the single-instance launcher.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Launcher.AppLauncher.Run();
        }
    }
}
