using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// Asks for the user name and password a proxy server requires, and whether to remember them.
    /// </summary>
    public class AuthenticationForm : Form
    {
        private readonly Form owner;
        private readonly Label messageLabel;
        private readonly TextBox userBox;
        private readonly TextBox passwordBox;
        private readonly CheckBox rememberBox;

        public AuthenticationForm(Form owner)
        {
            this.owner = owner;
            Text = "Authentication required";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 170);
            if (owner != null)
                Icon = owner.Icon;

            messageLabel = new Label { Location = new Point(12, 10), Size = new Size(336, 32) };
            Label userLabel = new Label { Location = new Point(12, 50), Size = new Size(90, 20), Text = "User name:" };
            userBox = new TextBox { Location = new Point(108, 48), Size = new Size(240, 20) };
            Label passwordLabel = new Label { Location = new Point(12, 78), Size = new Size(90, 20), Text = "Password:" };
            passwordBox = new TextBox { Location = new Point(108, 76), Size = new Size(240, 20), UseSystemPasswordChar = true };
            rememberBox = new CheckBox { Location = new Point(108, 102), Size = new Size(240, 20), Text = "Remember the password" };
            Button okButton = new Button { Location = new Point(192, 134), Size = new Size(76, 26), Text = "OK", DialogResult = DialogResult.OK };
            Button cancelButton = new Button { Location = new Point(272, 134), Size = new Size(76, 26), Text = "Cancel", DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { messageLabel, userLabel, userBox, passwordLabel, passwordBox, rememberBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Shows the dialog filled with the given values. On OK the entered values are written
        /// back; on Cancel they are left as they were.
        /// </summary>
        public DialogResult ShowAuthenticationForm(ref string userName, ref string password, string server, ref bool remember)
        {
            messageLabel.Text = string.Format("The proxy server {0} requires a user name and password.", server);
            userBox.Text = userName ?? "";
            passwordBox.Text = password ?? "";
            rememberBox.Checked = remember;
            ActiveControl = string.IsNullOrEmpty(userBox.Text) ? (Control)userBox : passwordBox;
            DialogResult result = ShowDialog(owner);
            if (result != DialogResult.Cancel)
            {
                userName = userBox.Text;
                password = passwordBox.Text;
                remember = rememberBox.Checked;
            }
            return result;
        }
    }
}
