using System;

namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>
    /// An activation request that could not be carried out: SystemError is the system's error code,
    /// CustomError the subscription manager's own.
    /// </summary>
    public class SubscriptionMgrException : Exception
    {
        public int SystemError { get; private set; }
        public int CustomError { get; private set; }

        public SubscriptionMgrException(int systemError, int customError, string message)
            : base(message)
        {
            SystemError = systemError;
            CustomError = customError;
        }
    }
}
