using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A message with an optional link under it (a help page about the error, for example).
    /// </summary>
    public class LinkedMessageBox : DialogFormBase
    {
        public LinkedMessageBox(Form owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The message alone with an OK button; a warning shows the warning sign beside it.
        /// </summary>
        public DialogResult Show(string caption, string text, bool isWarning)
        {
            ClearContent();
            Text = caption;
            AddControl(new PictureBox { Image = (isWarning ? SystemIcons.Warning : SystemIcons.Information).ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize });
            AddText(text);
            AddButton("OK", DialogResult.OK);
            return RunModal();
        }

        /// <summary>
        /// The message, a link that opens url, and OK and Cancel: OK means the user goes on with
        /// what the message proposes.
        /// </summary>
        public DialogResult Show(string caption, string text, string linkText, string url)
        {
            ClearContent();
            Text = caption;
            AddText(text);
            if (!string.IsNullOrEmpty(linkText))
                AddLink(linkText, url);
            AddButton("OK", DialogResult.OK);
            AddButton("Cancel", DialogResult.Cancel);
            return RunModal();
        }
    }
}
