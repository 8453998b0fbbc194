using System.IO;
using System.Threading;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// Downloads the installer of the program's new version from the update server on a
    /// background thread, and reports progress, the error or the end through the handlers.
    /// </summary>
    public class DownloadInstallHelper
    {
        private readonly ILogWriter log;
        private readonly Programs.ID programId;

        public VoidDoubleDelegate progressEventHandler;
        public VoidIntDelegate errorEventHandler;
        public VoidDelegate completedEventHandler;

        public DownloadInstallHelper(ILogWriter log, Programs.ID programId)
        {
            this.log = log;
            this.programId = programId;
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Where the installer is written.
        /// </summary>
        public string OutputFilename { get; private set; }

        public void Start()
        {
            if (IsRunning)
                return;
            IsRunning = true;
            OutputFilename = Path.Combine(Path.GetTempPath(), programId + "Setup.exe");
            new Thread(Download) { IsBackground = true }.Start();
        }

        private void Download()
        {
            int error = UpdateChecker.DownloadInstaller(programId, OutputFilename, percent => progressEventHandler?.Invoke(percent));
            IsRunning = false;
            if (error == 0)
            {
                completedEventHandler?.Invoke();
                return;
            }
            log.Error("Downloading the installer of " + programId + " failed: " + error);
            errorEventHandler?.Invoke(error);
        }
    }
}
