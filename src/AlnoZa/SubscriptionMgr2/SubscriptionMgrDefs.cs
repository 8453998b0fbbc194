namespace AlnoZa.SubscriptionMgr2
{
    public static class SubscriptionMgrDefs
    {
        /// <summary>Why the activation server refused a key.</summary>
        public enum SActivationInfo
        {
            WrongKey = 1,
            /// <summary>The key is already used on as many computers as it allows.</summary>
            HidLimit = 2,
            Expired = 3
        }
    }
}
