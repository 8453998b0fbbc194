using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// Settings asked before a DVD is authored from the converted videos: the disc size.
    /// <see cref="Index"/> is the chosen size: 0 for a DVD (4.7 GB), 1 for a dual-layer DVD (8.5 GB).
    /// </summary>
    public class LaunchBurnerForm : Form
    {
        private readonly RadioButton[] sizeButtons;

        public LaunchBurnerForm()
        {
            Text = "Create DVD";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 130);

            GroupBox sizeGroup = new GroupBox { Location = new Point(12, 8), Size = new Size(276, 76), Text = "Disc size" };
            sizeButtons = new[]
            {
                new RadioButton { Location = new Point(12, 20), Size = new Size(250, 20), Text = "DVD (4.7 GB)", Checked = true },
                new RadioButton { Location = new Point(12, 44), Size = new Size(250, 20), Text = "Dual-layer DVD (8.5 GB)" }
            };
            sizeGroup.Controls.AddRange(sizeButtons);
            Button okButton = new Button { Location = new Point(128, 94), Size = new Size(76, 26), Text = "OK", DialogResult = DialogResult.OK };
            Button cancelButton = new Button { Location = new Point(212, 94), Size = new Size(76, 26), Text = "Cancel", DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { sizeGroup, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>The chosen disc size; out-of-range values select the first.</summary>
        public int Index
        {
            get { return Array.FindIndex(sizeButtons, b => b.Checked); }
            set { sizeButtons[value >= 0 && value < sizeButtons.Length ? value : 0].Checked = true; }
        }
    }
}
