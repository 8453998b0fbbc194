/*
 * Carries the seven values of one activation request as public string fields, which only the
 * constructor fills.
 */
namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>
    /// What the user's activation request sends to the activation server.
    /// </summary>
    public class ActivationData
    {
        public string sActivationKey;
        public string sSerialNumber;
        public string sUserName;
        public string sHardwareId;
        public string sProductId;
        public string sUserEmail;
        public string sComment;

        /// <summary>
        /// Copies each argument unchanged into the field of the same position; nulls are stored as
        /// given, and nothing is checked or trimmed.
        /// </summary>
        public ActivationData(string activationKey, string serialNumber, string userName, string hardwareId,
            string productId, string userEmail, string comment)
        {
            sActivationKey = activationKey;
            sSerialNumber = serialNumber;
            sUserName = userName;
            sHardwareId = hardwareId;
            sProductId = productId;
            sUserEmail = userEmail;
            sComment = comment;
        }
    }
}
