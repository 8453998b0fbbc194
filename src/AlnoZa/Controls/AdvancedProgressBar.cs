/*
 * Draws a single-value progress bar. Setting Position clamps the value to 0–100 and repaints only
 * when it changes. OnPaint fills a white box, draws the colored fill in proportion to the position
 * inside a one-pixel border, and centers the percentage text over it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// The overall progress bar of the main window: a flat bar filled to <see cref="Position"/>
    /// percent, with the percentage written in the middle.
    /// </summary>
    public class AdvancedProgressBar : Control
    {
        private int position;

        public AdvancedProgressBar()
        {
            // Double buffering with user painting avoids flicker on frequent updates, and
            // ResizeRedraw repaints the whole bar on resize because the fill width depends on the
            // size.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw, true);
            BarColor = Color.FromArgb(60, 170, 60);
            Size = new Size(200, 14);
        }

        /// <summary>Progress in percent, 0 to 100.</summary>
        [DefaultValue(0)]
        public int Position
        {
            get { return position; }
            set
            {
                int clamped = Math.Max(0, Math.Min(100, value));
                if (clamped == position)
                    return;
                position = clamped;
                Invalidate();
            }
        }

        public Color BarColor { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            e.Graphics.FillRectangle(Brushes.White, bounds);
            using (Brush brush = new SolidBrush(BarColor))
                e.Graphics.FillRectangle(brush, 1, 1, (bounds.Width - 1) * position / 100, bounds.Height - 1);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds);
            TextRenderer.DrawText(e.Graphics, position + "%", Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }
    }
}
