// Stands in for the subscription manager's link to the activation server, which is not part of the
// project. It answers as the server does for a key it does not accept: every request is refused
// (state 0, wrong key), so no key ever activates the program and it stays unactivated.
namespace AlnoZa.SubscriptionMgr2
{
    public class SubscriptionMgr
    {
        public ActivationResult activateSubscriptionOnServer(string serverAddress, string activationKey,
            string serialNumber, string hardwareId, string productId, string userName, string subscriptionFile,
            string proxyHost, int proxyPort, string proxyUser, string proxyPassword)
        {
            return new ActivationResult
            {
                WebServerActivationState = 0,
                WebServerActivationInfo = (int)SubscriptionMgrDefs.SActivationInfo.WrongKey
            };
        }
    }
}
