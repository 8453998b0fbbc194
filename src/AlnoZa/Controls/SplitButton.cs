/*
 * Turns a left press inside the 18-pixel strip at the button's right edge into opening the
 * drop-down menu, and lets every other press behave as usual. The press that opened the menu
 * raises no Click, because OnMouseDown sets a flag that the next OnClick reads and clears. The
 * arrow and separator are painted only while a menu is set.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// A push button with a drop-down arrow at its right edge: a click on the arrow opens
    /// <see cref="SplitMenuStrip"/> below the button, a click anywhere else is an ordinary Click.
    /// </summary>
    public class SplitButton : Button
    {
        private const int SplitWidth = 18;
        /// <summary>
        /// Set only when a press opened the menu; cleared by the next OnClick or by any ordinary
        /// press.
        /// </summary>
        private bool menuClick;

        [DefaultValue(null)]
        public ContextMenuStrip SplitMenuStrip { get; set; }

        private Rectangle SplitRectangle
        {
            // Example: a 100 by 25 client area gives the strip from x 82 to 100 at full height.
            get { return new Rectangle(ClientSize.Width - SplitWidth, 0, SplitWidth, ClientSize.Height); }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && SplitMenuStrip != null && SplitRectangle.Contains(e.Location))
            {
                menuClick = true;
                // The point is in button coordinates, so the menu's top left corner sits at the
                // button's bottom left corner.
                SplitMenuStrip.Show(this, new Point(0, Height));
                return;
            }
            menuClick = false;
            base.OnMouseDown(e);
        }

        protected override void OnClick(System.EventArgs e)
        {
            if (menuClick)
            {
                menuClick = false;
                return;
            }
            base.OnClick(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Alt+Down opens the menu from the keyboard, as on a combo box.
            if (e.Alt && e.KeyCode == Keys.Down && SplitMenuStrip != null)
            {
                SplitMenuStrip.Show(this, new Point(0, Height));
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (SplitMenuStrip == null)
                return;
            Rectangle split = SplitRectangle;
            // Integer centre of the strip: for a 25-high strip at x 82 this is (91, 12). The
            // triangle around it is 8 wide and points down.
            int x = split.Left + split.Width / 2, y = split.Top + split.Height / 2;
            Color color = Enabled ? ForeColor : SystemColors.GrayText;
            using (Brush brush = new SolidBrush(color))
                e.Graphics.FillPolygon(brush, new[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
            // A separator on the strip's left edge, 4 pixels in from the top and 5 from the
            // bottom.
            using (Pen pen = new Pen(SystemColors.ControlDark))
                e.Graphics.DrawLine(pen, split.Left, split.Top + 4, split.Left, split.Bottom - 5);
        }
    }
}
