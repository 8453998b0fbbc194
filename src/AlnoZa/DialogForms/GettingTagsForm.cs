using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// "Getting tags..." box shown while files are sent to tag recognition on another thread. The
    /// worker reports the file it scans (<see cref="SetScannedFileName"/>) and ends the box with
    /// <see cref="CloseForm"/>; both may be called from any thread, CloseForm even before the box
    /// is shown. The user can always cancel the box.
    /// </summary>
    public class GettingTagsForm : Form
    {
        private readonly Form owner;
        private readonly Label fileLabel;
        private readonly ProgressBar progressBar;
        private readonly Button closeButton;
        private readonly object sync = new object();
        private bool closeRequested;

        public GettingTagsForm(Form owner)
        {
            this.owner = owner;
            Text = "Getting tags";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ClientSize = new Size(380, 110);
            if (owner != null)
                Icon = owner.Icon;

            Label infoLabel = new Label { Location = new Point(12, 10), Size = new Size(356, 18), Text = "Recognizing the tags of:" };
            fileLabel = new Label { Location = new Point(12, 30), Size = new Size(356, 18), AutoEllipsis = true };
            progressBar = new ProgressBar { Location = new Point(12, 52), Size = new Size(356, 14), Style = ProgressBarStyle.Marquee };
            closeButton = new Button { Location = new Point(292, 76), Size = new Size(76, 26), Text = "Cancel", DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { infoLabel, fileLabel, progressBar, closeButton });
            CancelButton = closeButton;
        }

        /// <summary>
        /// Set when the program ends the box as soon as the work is done. Otherwise CloseForm
        /// leaves the box open with "Done" until the user closes it.
        /// </summary>
        public bool IsAutoClosing { get; set; }

        /// <summary>Shows the box for the given file and returns when it is closed.</summary>
        public DialogResult ShowModal(string fileName)
        {
            fileLabel.Text = fileName;
            lock (sync)
            {
                if (closeRequested && IsAutoClosing)
                    return DialogResult.OK;
            }
            DialogResult result = ShowDialog(owner);
            return result;
        }

        public void SetScannedFileName(string fileName)
        {
            FormProgress.RunOnUiThread(this, () => fileLabel.Text = fileName);
        }

        /// <summary>The work is done: the box closes (or, if not auto-closing, says so and waits).</summary>
        public void CloseForm()
        {
            lock (sync)
                closeRequested = true;
            FormProgress.RunOnUiThread(this, FinishOnUiThread);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            bool finished;
            lock (sync)
                finished = closeRequested;
            // The work may have ended before the box could be shown.
            if (finished)
                FinishOnUiThread();
        }

        private void FinishOnUiThread()
        {
            if (!Visible)
                return;
            if (IsAutoClosing)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            progressBar.Style = ProgressBarStyle.Continuous;
            progressBar.Value = progressBar.Maximum;
            fileLabel.Text = "Done.";
            closeButton.Text = "Close";
            closeButton.DialogResult = DialogResult.OK;
        }
    }
}
