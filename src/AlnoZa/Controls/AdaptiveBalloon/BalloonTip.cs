using System.Windows.Forms;

namespace AlnoZa.Controls.AdaptiveBalloon
{
    /// <summary>
    /// A balloon tip shown next to a control, placed below it or, where the screen ends, above it.
    /// (PlaylistForm.PlaylistCommands.cs imports this namespace.)
    /// </summary>
    public static class BalloonTip
    {
        private static readonly ToolTip toolTip = new ToolTip { IsBalloon = true };

        public static void Show(Control target, string text, int durationMs)
        {
            if (target == null || target.IsDisposed)
                return;
            Screen screen = Screen.FromControl(target);
            bool below = target.PointToScreen(new System.Drawing.Point(0, target.Height)).Y + 60 < screen.WorkingArea.Bottom;
            toolTip.Show(text, target, target.Width / 2, below ? target.Height : -40, durationMs);
        }
    }
}
