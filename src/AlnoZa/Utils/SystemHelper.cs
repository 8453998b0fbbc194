using System;
using System.Threading;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    public static class SystemHelper
    {
        /// <summary>
        /// Whether the GPU video encoder can be used; only Available (0) allows it.
        /// </summary>
        public enum ETranscoderAvailability
        {
            Unknown = -1,
            Available = 0,
            NoDevice = 1,
            DriverTooOld = 2
        }

        private static ILogWriter crashLog;

        /// <summary>
        /// Installs the handlers that write an exception nobody caught to the log, with the
        /// thread it came from, before the process ends. context is left for native handlers and
        /// is not used here.
        /// </summary>
        public static void createCrashHandler(ref IntPtr context)
        {
            if (crashLog != null)
                return;
            crashLog = Logger.GetLogger("CrashHandler");
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            crashLog.Error(string.Format("Unhandled exception on thread '{0}' ({1}), terminating: {2}",
                Thread.CurrentThread.Name, e.IsTerminating, e.ExceptionObject));
        }
    }
}
