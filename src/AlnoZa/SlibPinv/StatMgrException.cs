using System;

namespace AlnoZa.SlibPinv
{
    /// <summary>
    /// A failure of the statistics reporter: SystemError is the system's error code, CustomError
    /// the reporter's own.
    /// </summary>
    public class StatMgrException : Exception
    {
        public int SystemError { get; private set; }
        public int CustomError { get; private set; }

        public StatMgrException(int systemError, int customError, string message)
            : base(message)
        {
            SystemError = systemError;
            CustomError = customError;
        }
    }
}
