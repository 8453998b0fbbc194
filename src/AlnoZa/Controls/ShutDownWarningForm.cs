/*
 * Asks before the computer is shut down, with a modal dialog that counts down once a second. OK
 * comes from "Shut down now", from Enter, or from the countdown reaching zero. Cancel comes from
 * the Cancel button or Escape. ShowModal resets the count and starts the timer before showing the
 * form, and it stops the timer however the dialog ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// Warns that the computer is about to shut down because the downloads are finished. It
    /// counts down from <see cref="Seconds"/> and then closes with OK, as does "Shut down now";
    /// Cancel keeps the computer running.
    /// </summary>
    public class ShutDownWarningForm : Form
    {
        public const int Seconds = 30;

        /// <summary>
        /// May be null; the dialog then centres on the screen and is shown without an owner.
        /// </summary>
        private readonly Form owner;
        private readonly Label messageLabel;
        private readonly Timer countdownTimer;
        private int secondsLeft;

        public ShutDownWarningForm(Form owner)
        {
            this.owner = owner;
            Text = "Shut down";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ClientSize = new Size(380, 110);
            if (owner != null)
                Icon = owner.Icon;

            messageLabel = new Label { Location = new Point(12, 12), Size = new Size(356, 44) };
            Button nowButton = new Button { Location = new Point(164, 72), Size = new Size(120, 26), Text = "Shut down now", DialogResult = DialogResult.OK };
            Button cancelButton = new Button { Location = new Point(292, 72), Size = new Size(76, 26), Text = "Cancel", DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { messageLabel, nowButton, cancelButton });
            AcceptButton = nowButton;
            CancelButton = cancelButton;

            // A Windows Forms timer ticks on the UI thread, so OnCountdownTick can change the
            // label and DialogResult directly.
            countdownTimer = new Timer { Interval = 1000 };
            countdownTimer.Tick += OnCountdownTick;
        }

        public DialogResult ShowModal()
        {
            // Reset on every call, so the same form can count down again when it is shown a second
            // time.
            secondsLeft = Seconds;
            UpdateMessage();
            countdownTimer.Start();
            try
            {
                return ShowDialog(owner);
            }
            finally
            {
                // In finally, so the timer stops on every way out of the dialog.
                countdownTimer.Stop();
            }
        }

        private void OnCountdownTick(object sender, EventArgs e)
        {
            // With Seconds at 30 the label shows 30 at first, then 29 down to 1; the thirtieth
            // tick closes the dialog instead of showing 0.
            secondsLeft--;
            if (secondsLeft <= 0)
            {
                countdownTimer.Stop();
                // Setting DialogResult on a modal form closes it, so ShowDialog returns OK just as
                // if the user had clicked "Shut down now".
                DialogResult = DialogResult.OK;
                return;
            }
            UpdateMessage();
        }

        private void UpdateMessage()
        {
            messageLabel.Text = string.Format("All downloads are finished. The computer will shut down in {0} seconds.", secondsLeft);
        }

        protected override void Dispose(bool disposing)
        {
            // The timer belongs to no container, so the form disposes it here.
            if (disposing)
                countdownTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
