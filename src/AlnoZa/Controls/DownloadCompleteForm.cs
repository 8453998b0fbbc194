/*
 * Shows a modal notice that downloads have finished, with the output folder in a read-only box and
 * a button that opens it. ShowModal fills the box and decides whether the button is usable before
 * running the dialog. A successful open also closes the dialog with OK, the same result as the OK
 * button.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AlnoZa.DialogForms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// Tells that all downloads have finished and where the files are, with a button that opens
    /// the output folder.
    /// </summary>
    public class DownloadCompleteForm : DialogFormBase
    {
        private readonly TextBox folderBox;
        private readonly Button openButton;

        public DownloadCompleteForm(Form owner)
            : base(owner)
        {
            Text = "Download complete";
            AddText("All downloads are complete. The files are in:");
            folderBox = AddControl(new TextBox { Width = 396, ReadOnly = true });
            openButton = AddButton("Open folder", DialogResult.None);
            openButton.Click += OnOpenFolderClick;
            AcceptButton = CancelButton = AddButton("OK", DialogResult.OK);
        }

        public DialogResult ShowModal(string folder)
        {
            folderBox.Text = folder ?? "";
            // Enabled only for a non-empty path that names an existing directory, so a missing
            // folder is still shown but can't be opened.
            openButton.Enabled = !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
            return RunModal();
        }

        private void OnOpenFolderClick(object sender, EventArgs e)
        {
            try
            {
                Process.Start(folderBox.Text);
            }
            catch (Exception ex)
            {
                // If starting the process throws, the message is shown and the dialog stays open
                // instead of closing with OK.
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
