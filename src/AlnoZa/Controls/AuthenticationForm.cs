using System.Windows.Forms;
using AlnoZa.DialogForms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// Asks for the user name and password a proxy server requires, and whether to remember them.
    /// </summary>
    public class AuthenticationForm : DialogFormBase
    {
        private readonly Label messageLabel;
        private readonly TextBox userBox;
        private readonly TextBox passwordBox;
        private readonly CheckBox rememberBox;

        public AuthenticationForm(Form owner)
            : base(owner)
        {
            Text = "Authentication required";
            messageLabel = AddText("");
            AddText("User name:");
            userBox = AddControl(new TextBox { Width = 240 });
            AddText("Password:");
            passwordBox = AddControl(new TextBox { Width = 240, UseSystemPasswordChar = true });
            rememberBox = AddCheckBox("Remember the password", false);
            AddButton("OK", DialogResult.OK);
            AddButton("Cancel", DialogResult.Cancel);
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
            DialogResult result = RunModal();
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
