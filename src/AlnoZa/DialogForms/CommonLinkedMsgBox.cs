using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A message made of labels and links that the caller has already placed, with the buttons
    /// in the bottom right corner. The caller sizes the window.
    /// </summary>
    public class CommonLinkedMsgBox : Form
    {
        public enum Buttons
        {
            Ok,
            OkLater
        }

        /// <summary>
        /// Raised when the user presses OK, before the window closes.
        /// </summary>
        public event EventHandler onBtnOkClicked;

        public CommonLinkedMsgBox(Form owner)
        {
            Owner = owner;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            if (owner != null)
                Icon = owner.Icon;
        }

        public void SetClientSize(Size size)
        {
            ClientSize = size;
        }

        public DialogResult Show(IList<Control> controls)
        {
            return Show(controls, Buttons.Ok);
        }

        /// <summary>
        /// Shows the controls over the owner until a button closes the window: OK, or with
        /// OkLater also "Later", which closes it without raising onBtnOkClicked.
        /// </summary>
        public DialogResult Show(IList<Control> controls, Buttons buttons)
        {
            SuspendLayout();
            Controls.Clear();
            foreach (Control control in controls)
                Controls.Add(control);

            int right = ClientSize.Width - 12;
            if (buttons == Buttons.OkLater)
                right = AddButton("Later", DialogResult.Cancel, right).Left - 6;
            Button ok = AddButton("OK", DialogResult.OK, right);
            ok.Click += (sender, e) => onBtnOkClicked?.Invoke(this, EventArgs.Empty);
            AcceptButton = ok;
            ResumeLayout();
            return ShowDialog(Owner);
        }

        private Button AddButton(string text, DialogResult result, int right)
        {
            Button button = new Button { Text = text, DialogResult = result, Size = new Size(80, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            button.Location = new Point(right - button.Width, ClientSize.Height - button.Height - 12);
            Controls.Add(button);
            return button;
        }
    }
}
