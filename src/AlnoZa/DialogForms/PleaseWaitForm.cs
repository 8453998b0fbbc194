using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// "Please wait" over the owner while it works on another thread. It stays until CloseForm is
    /// called, from any thread, or until its time is up.
    /// </summary>
    public class PleaseWaitForm : Form
    {
        private readonly Timer timeoutTimer = new Timer();
        private bool closeRequested;

        public PleaseWaitForm(Form owner)
        {
            Owner = owner;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(260, 70);
            Text = owner != null ? owner.Text : "";
            Controls.Add(new Label { Text = "Please wait...", AutoSize = true, Location = new Point(12, 12) });
            Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(12, 36), Size = new Size(236, 18) });
            timeoutTimer.Tick += (sender, e) => CloseForm();
        }

        /// <summary>
        /// Shows the form at location and waits until it closes, at the latest after timeoutMs.
        /// </summary>
        public DialogResult ShowModal(int timeoutMs, Point location)
        {
            closeRequested = false;
            Location = location;
            timeoutTimer.Interval = Math.Max(1, timeoutMs);
            timeoutTimer.Start();
            try
            {
                return ShowDialog(Owner);
            }
            finally
            {
                timeoutTimer.Stop();
            }
        }

        public void CloseForm()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(CloseForm));
                return;
            }
            closeRequested = true;
            if (Visible)
                Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // A close asked for while the form was on its way up.
            if (closeRequested)
                Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timeoutTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
