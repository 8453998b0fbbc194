// Stands in for the update checker, the client that asks the company's update server for the newest
// version of the program and what is new in it, and fetches its installer. There is no update server
// here, so every check and download ends as it ends when the server can't be reached: NoConnection,
// with WinInet's "name not resolved" code.
using System;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    public class UpdateChecker
    {
        /// <summary>
        /// WinInet's ERROR_INTERNET_NAME_NOT_RESOLVED.
        /// </summary>
        public const int ErrorNameNotResolved = 12007;

        public delegate void CompletedHandler(UpdateCheckResult result, string newVersion, bool showResult);

        /// <summary>
        /// Raised when a check ends, on the thread that started it.
        /// </summary>
        public event CompletedHandler Completed;

        /// <summary>
        /// The result of the last check; up to date until a check says otherwise.
        /// </summary>
        public UpdateCheckResult Result { get; private set; } = UpdateCheckResult.VersionIsUpToDate;

        public string sWhatsNew { get; private set; } = "";

        public int LastErrorCode { get; private set; }

        /// <summary>
        /// Asks the update server. showResult is passed on to Completed so that a check the user
        /// asked for reports its result; force would skip a cached answer, and there is none.
        /// </summary>
        public void checkForUpdate(bool showResult, bool force)
        {
            Result = UpdateCheckResult.NoConnection;
            LastErrorCode = ErrorNameNotResolved;
            sWhatsNew = "";
            Completed?.Invoke(Result, "", showResult);
        }

        /// <summary>
        /// Downloads the installer of the program's newest version to path, reporting progress in
        /// percent. Returns 0 when done, otherwise the WinInet error.
        /// </summary>
        public static int DownloadInstaller(Programs.ID program, string path, Action<double> progress)
        {
            return ErrorNameNotResolved;
        }
    }
}
