// Stands in for dlforms, the native (Qt) dialogs library: the premium offer, the "update available"
// and "update downloaded" questions and the error box with its code. The questions and the error box
// are shown as Windows Forms message boxes and their buttons give the codes the native dialogs gave;
// the premium offer, like every offer and advert, shows nothing and answers as a dialog closed
// without a choice (0).
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    public static class dlforms
    {
        public const int Closed = 0;
        public const int InstallLater = 1;
        public const int InstallNow = 2;
        public const int DownloadUpdate = 3;

        public static int showPremiumOfferForm(uint hwnd, string qtLang)
        {
            return Closed;
        }

        /// <summary>
        /// Asks whether to download the new version of the program; DownloadUpdate when the user
        /// agrees.
        /// </summary>
        public static int showUpdateAvailable(string whatsNew, string programName)
        {
            string text = "A new version of " + programName + " is available." +
                (string.IsNullOrEmpty(whatsNew) ? "" : "\n\n" + whatsNew) + "\n\nDownload it now?";
            return MessageBox.Show(text, programName, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes
                ? DownloadUpdate : Closed;
        }

        /// <summary>
        /// Asks what to do with the downloaded update: InstallNow, InstallLater or Closed.
        /// </summary>
        public static int showUpdateSelectionForm(uint hwnd, string qtLang, string title)
        {
            switch (MessageBox.Show("The update has been downloaded. Install it now?\n\nNo installs it the next time the program starts.",
                title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.Yes:
                    return InstallNow;
                case DialogResult.No:
                    return InstallLater;
                default:
                    return Closed;
            }
        }

        public static int showInfoErrorForm(string qtLang, string errorCode, string message)
        {
            MessageBox.Show(message + "\n\nError code: " + errorCode, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return Closed;
        }
    }
}
