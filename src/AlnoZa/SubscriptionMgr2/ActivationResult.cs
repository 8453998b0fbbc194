namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>
    /// The outcome of an activation request. ErrorCode (system) and ExtendedErrorCode (the
    /// subscription manager's own) are 0 when the server was reached; the server's answer is then
    /// WebServerActivationState: 1 activated, 0 refused, with the reason in WebServerActivationInfo
    /// (a SubscriptionMgrDefs.SActivationInfo).
    /// </summary>
    public class ActivationResult
    {
        public int ErrorCode { get; set; }
        public int ExtendedErrorCode { get; set; }
        public int WebServerActivationState { get; set; }
        public int WebServerActivationInfo { get; set; }
        public int WebServerErrorCode { get; set; }
    }
}
