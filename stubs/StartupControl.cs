// Stand-in for the start-up panel that offered the premium edition over the download list.
// Premium offers show nothing here: the panel is empty apart from a "Close" link, which hides it
// and raises onClose so the host shows its links panel instead.
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFxApi;

namespace AlnoZa.Controls
{
    public class StartupControl : UserControl
    {
        public enum ViewMode
        {
            OnlyPremium
        }

        private readonly LinkLabel closeLink;

        public event VoidDelegate onClose;

        public StartupControl(ViewMode mode)
        {
            Mode = mode;
            Size = new Size(300, 40);
            BackColor = Color.Transparent;
            closeLink = new LinkLabel { AutoSize = true, Location = new Point(4, 4) };
            closeLink.LinkClicked += (s, e) => Close();
            Controls.Add(closeLink);
            OnSetCulture();
        }

        public ViewMode Mode { get; private set; }

        /// <summary>The panel's top-left corner in screen coordinates, kept for positioning popups over it.</summary>
        public Point GlobalLocation { get; private set; }

        public void UpdateGlobalControlsLocation(int x, int y)
        {
            GlobalLocation = new Point(x + Left, y + Top);
        }

        /// <summary>Sets the captions again after the UI language changed.</summary>
        public void OnSetCulture()
        {
            closeLink.Text = "Close";
        }

        /// <summary>The mouse moved over the host: the link gets its hover look back if the pointer is on it.</summary>
        public void OnMouseMove()
        {
            closeLink.LinkColor = closeLink.ClientRectangle.Contains(closeLink.PointToClient(Cursor.Position))
                ? Color.FromArgb(0, 102, 204) : Color.FromArgb(17, 88, 206);
        }

        private void Close()
        {
            Visible = false;
            VoidDelegate handler = onClose;
            if (handler != null)
                handler();
        }
    }
}
