using System;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// An error that was already reported to the user where it happened; whoever catches it only
    /// stops the work, without a second message.
    /// </summary>
    public class CaughtAndHandledException : Exception
    {
        public CaughtAndHandledException()
        {
        }

        public CaughtAndHandledException(string message) : base(message)
        {
        }

        public CaughtAndHandledException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
