using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// The start-up window: the program's logo and name in the middle of the screen while the main
    /// window loads.
    /// </summary>
    public class Splash : Form
    {
        private Splash(string appName, Bitmap logo)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.White;
            Text = appName;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(20);
            FlowLayoutPanel panel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill };
            panel.Controls.Add(new PictureBox { Image = logo, SizeMode = PictureBoxSizeMode.AutoSize });
            panel.Controls.Add(new Label { Text = Programs.GetHumanName(appName), AutoSize = true, Font = new Font(Font.FontFamily, 12f) });
            Controls.Add(panel);
        }

        /// <summary>
        /// Shows the splash at once, without waiting for a message loop; the caller closes it.
        /// </summary>
        public static Splash ShowSplash(string appName, Bitmap logo)
        {
            Splash splash = new Splash(appName, logo);
            splash.Show();
            splash.Refresh();
            return splash;
        }
    }
}
