// Stands in for dlforms, the native (Qt) dialogs library: the premium offer, the "update available"
// and "update downloaded" questions and the error box with its code. The questions and the error box
// are shown as Windows Forms message boxes (the error box as a small form with its three choices) and
// their buttons give the codes the native dialogs gave;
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

        public const int SendLogReport = 8;
        public const int ProxySettings = 13;

        /// <summary>
        /// The connection error box: the error and the address that failed, with the native
        /// dialog's choices: ProxySettings, SendLogReport, or Closed.
        /// </summary>
        public static int showInfoErrorForm(string qtLang, string errorCode, string message)
        {
            using (var form = new Form())
            {
                form.Text = "Connection error";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = form.MinimizeBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ClientSize = new System.Drawing.Size(420, 130);
                var text = new Label { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(396, 70),
                    Text = "The connection failed (error " + errorCode + ").\n" + message + "\n\nCheck your connection and the proxy settings." };
                var proxy = new Button { Text = "Proxy settings", DialogResult = DialogResult.Yes, Location = new System.Drawing.Point(12, 94), Size = new System.Drawing.Size(120, 26) };
                var report = new Button { Text = "Send log report", DialogResult = DialogResult.No, Location = new System.Drawing.Point(140, 94), Size = new System.Drawing.Size(120, 26) };
                var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(328, 94), Size = new System.Drawing.Size(80, 26) };
                form.Controls.AddRange(new Control[] { text, proxy, report, close });
                form.AcceptButton = close;
                form.CancelButton = close;
                switch (form.ShowDialog())
                {
                    case DialogResult.Yes:
                        return ProxySettings;
                    case DialogResult.No:
                        return SendLogReport;
                    default:
                        return Closed;
                }
            }
        }
    }
}
