using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// The error shown when the program can't start: a system component is missing or broken, or
    /// the program itself failed. For an internal error it links to the program's page, where it
    /// can be downloaded again.
    /// </summary>
    public class ShowRetCodeForm : DialogFormBase
    {
        public enum Mode
        {
            SystemError,
            InternalError
        }

        private readonly string message;
        private readonly Mode mode;

        /// <summary>
        /// The program's page on the company site, such as "free-all-download.htm".
        /// </summary>
        public string ProgramPageUrlSubstring { get; set; }

        public ShowRetCodeForm(string appName, string message, Mode mode)
            : base(null)
        {
            Text = appName;
            this.message = message;
            this.mode = mode;
        }

        public DialogResult ShowModal(IWin32Window owner)
        {
            ClearContent();
            AddControl(new PictureBox { Image = System.Drawing.SystemIcons.Error.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize });
            AddText(mode == Mode.SystemError
                ? Text + " can't start because a system component it needs is missing or damaged."
                : Text + " has stopped because of an internal error.");
            AddText(message);
            if (mode == Mode.InternalError && !string.IsNullOrEmpty(ProgramPageUrlSubstring))
                AddLink("Download the program again", DvsUrls.CompanyRootUrl + ProgramPageUrlSubstring);
            AddButton("OK", DialogResult.OK);
            return ShowDialog(owner);
        }
    }
}
