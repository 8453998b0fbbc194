using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// Shows how much of a DVD the selected videos fill: a bar scaled to a little more than a
    /// dual-layer DVD, with marks at the single-layer (4.7 GB) and dual-layer (8.5 GB) sizes. The
    /// fill is green while it fits a DVD, yellow while it fits a dual-layer DVD, red beyond.
    /// </summary>
    public class DiscSizeBar : Control
    {
        /// <summary>Capacities in KB.</summary>
        public const float DvdSizeKb = 4700000000f / 1024f;
        public const float DvdDlSizeKb = 8500000000f / 1024f;
        private const float ScaleKb = DvdDlSizeKb * 1.1f;

        private readonly bool showLabels;
        private float value;

        /// <param name="showLabels">Write the capacity names at the marks and the size in the bar;
        /// off when the host puts its own labels around the bar.</param>
        public DiscSizeBar(bool showLabels)
        {
            this.showLabels = showLabels;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw, true);
            Size = new Size(520, 16);
        }

        /// <summary>The occupied size in KB.</summary>
        [DefaultValue(0f)]
        public float Value
        {
            get { return value; }
            set
            {
                this.value = Math.Max(0f, value);
                Invalidate();
            }
        }

        private int XOf(float kb, int width)
        {
            return (int)(Math.Min(kb, ScaleKb) / ScaleKb * width);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle bounds = new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            g.FillRectangle(Brushes.White, bounds);
            Color fill = value <= DvdSizeKb ? Color.FromArgb(60, 170, 60) : value <= DvdDlSizeKb ? Color.Gold : Color.Firebrick;
            using (Brush brush = new SolidBrush(fill))
                g.FillRectangle(brush, 1, 1, XOf(value, bounds.Width - 1), bounds.Height - 1);
            int dvd = XOf(DvdSizeKb, bounds.Width), dl = XOf(DvdDlSizeKb, bounds.Width);
            g.DrawLine(Pens.DimGray, dvd, 0, dvd, bounds.Height);
            g.DrawLine(Pens.DimGray, dl, 0, dl, bounds.Height);
            g.DrawRectangle(SystemPens.ControlDark, bounds);
            if (showLabels)
            {
                const TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;
                TextRenderer.DrawText(g, string.Format("{0:0.00} GB", value * 1024f / 1000000000f), Font, new Rectangle(4, 0, dvd - 4, ClientSize.Height), ForeColor, flags);
                TextRenderer.DrawText(g, "DVD", Font, new Rectangle(dvd + 3, 0, dl - dvd, ClientSize.Height), ForeColor, flags);
                TextRenderer.DrawText(g, "DVD DL", Font, new Rectangle(dl + 3, 0, ClientSize.Width - dl, ClientSize.Height), ForeColor, flags);
            }
        }
    }
}
