// Stands in for the operating system's shutdown, which the program asks for when all downloads are
// finished and the user confirms the shutdown prompt. Nothing is shut down here: the request is
// logged and answered as on a system with no shutdown command.
using AlnoZa.AppFx;

namespace AlnoZa.Utils
{
    public static partial class Functions
    {
        /// <summary>
        /// Asks the system to shut down (powerOff) or restart; force closes programs without
        /// asking. Returns false: no shutdown is done.
        /// </summary>
        public static bool Shutdown(bool force, bool powerOff)
        {
            DvsMain.Log?.Debug("Shutdown requested (force " + force + ", power off " + powerOff + "): not done by this stand-in");
            return false;
        }
    }
}
