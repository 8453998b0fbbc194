using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// Tells that all downloads have finished and where the files are, with a button that opens
    /// the output folder.
    /// </summary>
    public class DownloadCompleteForm : Form
    {
        private readonly Form owner;
        private readonly Label messageLabel;
        private readonly TextBox folderBox;
        private readonly Button openButton;
        private readonly Button okButton;

        public DownloadCompleteForm(Form owner)
        {
            this.owner = owner;
            Text = "Download complete";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 130);
            if (owner != null)
                Icon = owner.Icon;

            messageLabel = new Label { Location = new Point(12, 12), Size = new Size(396, 20), Text = "All downloads are complete. The files are in:" };
            folderBox = new TextBox { Location = new Point(12, 38), Size = new Size(396, 20), ReadOnly = true };
            openButton = new Button { Location = new Point(196, 90), Size = new Size(120, 26), Text = "Open folder" };
            okButton = new Button { Location = new Point(324, 90), Size = new Size(84, 26), Text = "OK", DialogResult = DialogResult.OK };
            openButton.Click += OnOpenFolderClick;
            Controls.AddRange(new Control[] { messageLabel, folderBox, openButton, okButton });
            AcceptButton = okButton;
            CancelButton = okButton;
        }

        public DialogResult ShowModal(string folder)
        {
            folderBox.Text = folder ?? "";
            openButton.Enabled = !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
            return ShowDialog(owner);
        }

        private void OnOpenFolderClick(object sender, EventArgs e)
        {
            try
            {
                Process.Start(folderBox.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
