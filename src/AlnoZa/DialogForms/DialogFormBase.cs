using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A small fixed dialog laid out top to bottom: texts and controls in the body, the buttons in
    /// a row under them, the window sized to fit. The message boxes of the framework are built on it.
    /// </summary>
    public class DialogFormBase : Form
    {
        private const int TextWidth = 420;

        private readonly FlowLayoutPanel body;
        private readonly FlowLayoutPanel buttons;

        public DialogFormBase(Form owner)
        {
            Owner = owner;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = owner == null;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);
            if (owner != null)
                Icon = owner.Icon;

            buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(0, 12, 0, 0) };
            body = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            Controls.Add(body);
            Controls.Add(buttons);
        }

        /// <summary>
        /// Empties the body and the button row, so a dialog can be built again for another message.
        /// </summary>
        protected void ClearContent()
        {
            body.Controls.Clear();
            buttons.Controls.Clear();
            AcceptButton = null;
            CancelButton = null;
        }

        protected T AddControl<T>(T control) where T : Control
        {
            body.Controls.Add(control);
            return control;
        }

        protected Label AddText(string text)
        {
            return AddControl(new Label { Text = text, AutoSize = true, MaximumSize = new Size(TextWidth, 0), Margin = new Padding(0, 0, 0, 8) });
        }

        protected LinkLabel AddLink(string text, string url)
        {
            LinkLabel link = AddControl(new LinkLabel { Text = text, AutoSize = true, MaximumSize = new Size(TextWidth, 0), Margin = new Padding(0, 0, 0, 8) });
            link.LinkClicked += (sender, e) => AlnoZa.Utils.NetUtils.OpenUrlInBrowser(url);
            return link;
        }

        protected CheckBox AddCheckBox(string text, bool isChecked)
        {
            return AddControl(new CheckBox { Text = text, Checked = isChecked, AutoSize = true });
        }

        /// <summary>
        /// Adds a button that closes the dialog with result. The first button added answers Enter,
        /// and a Cancel or No button answers Esc; the row reads left to right in adding order.
        /// </summary>
        protected Button AddButton(string text, DialogResult result)
        {
            Button button = new Button { Text = text, DialogResult = result, AutoSize = true, MinimumSize = new Size(80, 0) };
            buttons.Controls.Add(button);
            buttons.Controls.SetChildIndex(button, 0);
            if (AcceptButton == null)
                AcceptButton = button;
            if (result == DialogResult.Cancel || result == DialogResult.No)
                CancelButton = button;
            return button;
        }

        /// <summary>
        /// Shows the dialog over its owner, on the owner's thread when called from another one.
        /// </summary>
        protected DialogResult RunModal()
        {
            Form owner = Owner;
            if (owner != null && owner.InvokeRequired)
                return (DialogResult)owner.Invoke(new Func<DialogResult>(RunModal));
            return ShowDialog(owner);
        }
    }
}
