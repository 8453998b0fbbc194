using System.Windows.Forms;
using AlnoZa.Resources;

namespace AlnoZa.SubscriptionMgr2
{
    /// <summary>
    /// Texts and messages about activation results.
    /// </summary>
    public static class SubscriptionHelper
    {
        /// <summary>File name of the subscription received from the server, in the program's data folder.</summary>
        public const string NewSubscriptionFileName = "Subscription.dat";

        /// <summary>
        /// Address of the activation server. The server is not part of the project: the stand-in
        /// that answers in its place (stubs/SubscriptionMgr.cs) needs none.
        /// </summary>
        public const string ActivationAddress = "";

        /// <summary>The text for a result code: 0 is success, any other code an error.</summary>
        public static string GetRegistrationResultString(int code)
        {
            return code == 0 ? CommonData.RegistrationIsComplete : CommonData.SystemError + " (" + code + ")";
        }

        /// <summary>Tells the user the outcome of an activation in a message box over owner.</summary>
        public static void ShowRegistrationResult(ActivationResult result, Form owner)
        {
            VideoDownloader.DownloadHelpers.ShowActivationResult(result, owner);
        }

        public static void ShowActivationResult(ActivationResult result, Form owner)
        {
            ShowRegistrationResult(result, owner);
        }
    }
}
