/*
 * Draws a flat, owner-painted button from an image, optional text and several state colours,
 * replacing the standard Button look. Mouse handlers record hover and press state and call
 * Invalidate. OnPaint then picks the background, image and text colour from those flags, the
 * Highlighted and AlternateState properties and Enabled. Align, LeftOf and TextFlags turn
 * ContentAlignment values into rectangles and TextFormatFlags. AdjustSize uses the same image
 * size, offsets and padding as OnPaint to size the control around its content.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// A flat button that draws an image (a second image while the mouse is over it) and an
    /// optional text beside it, like a toolbar or link button.
    /// </summary>
    public class IconButton : Button
    {
        private Image imageNorm, imageOver;
        /// <summary>
        /// hovered and pressed are set only by the mouse handlers and read only in OnPaint; every
        /// property setter that changes drawing calls Invalidate so the next paint sees it.
        /// </summary>
        private bool hovered, pressed, highlighted, alternateState;
        /// <summary>
        /// Size.Empty means no override: DrawnImageSize then falls back to ImageNorm's own size.
        /// </summary>
        private Size imageSize = Size.Empty;
        private int textHOffset, textVOffset;

        public IconButton()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.SupportsTransparentBackColor, true);
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            HoverColor = Color.Empty;
            HighlightColor = Color.Empty;
            TextHighlightColor = Color.Empty;
            Cursor = Cursors.Hand;
        }

        /// <summary>The image shown normally.</summary>
        [DefaultValue(null)]
        public Image ImageNorm
        {
            get { return imageNorm; }
            set { imageNorm = value; Invalidate(); }
        }

        /// <summary>The image shown while the mouse is over the button; ImageNorm when not set.</summary>
        [DefaultValue(null)]
        public Image ImageOver
        {
            get { return imageOver; }
            set { imageOver = value; Invalidate(); }
        }

        /// <summary>The size the image is drawn at; the image's own size when empty.</summary>
        public Size ImageSize
        {
            get { return imageSize; }
            set { imageSize = value; Invalidate(); }
        }

        /// <summary>A toggled button: drawn pressed while set.</summary>
        [DefaultValue(false)]
        public bool AlternateState
        {
            get { return alternateState; }
            set { alternateState = value; Invalidate(); }
        }

        /// <summary>Image and text move down-right by a pixel while pressed.</summary>
        [DefaultValue(false)]
        public bool DrawDownInPressedState { get; set; }

        /// <summary>The focus rectangle is drawn while the button is pressed.</summary>
        [DefaultValue(false)]
        public bool DrawFocusOnPressed { get; set; }

        /// <summary>Background while <see cref="Highlighted"/> is set.</summary>
        public Color HighlightColor { get; set; }

        [DefaultValue(false)]
        public bool Highlighted
        {
            get { return highlighted; }
            set { highlighted = value; Invalidate(); }
        }

        /// <summary>Background while the mouse is over the button; none when empty.</summary>
        public Color HoverColor { get; set; }

        /// <summary>Text colour while the mouse is over the button; ForeColor when empty.</summary>
        public Color TextHighlightColor { get; set; }

        /// <summary>Gap between the image and the text.</summary>
        [DefaultValue(0)]
        public int TextHOffset
        {
            get { return textHOffset; }
            set { textHOffset = value; Invalidate(); }
        }

        /// <summary>Vertical shift of the text.</summary>
        [DefaultValue(0)]
        public int TextVOffset
        {
            get { return textVOffset; }
            set { textVOffset = value; Invalidate(); }
        }

        /// <summary>
        /// Both AdjustSize and OnPaint use this size, so ImageOver is always drawn at ImageSize or
        /// ImageNorm's size, never its own; with no ImageNorm and an empty ImageSize it is
        /// Size.Empty.
        /// </summary>
        private Size DrawnImageSize
        {
            get
            {
                if (!imageSize.IsEmpty)
                    return imageSize;
                return imageNorm != null ? imageNorm.Size : Size.Empty;
            }
        }

        /// <summary>Resizes the button to fit its image and text.</summary>
        public void AdjustSize()
        {
            Size image = DrawnImageSize;
            Size text = string.IsNullOrEmpty(Text) ? Size.Empty : TextRenderer.MeasureText(Text, Font);
            // Example: a 16x16 image, text measuring 40x15, TextHOffset 4, TextVOffset 2 and zero
            // padding give width 16+4+40+2 = 62 and height max(16, 15+2)+2 = 19; the text offset
            // is only added when there is text.
            int width = image.Width + (text.IsEmpty ? 0 : textHOffset + text.Width) + Padding.Horizontal + 2;
            int height = System.Math.Max(image.Height, text.Height + System.Math.Abs(textVOffset)) + Padding.Vertical + 2;
            Size = new Size(width, height);
        }

        /// <summary>
        /// Places a rectangle of the given size inside area by testing the alignment against the
        /// three values of each column and row. Example: area (0,0,100,20), size 16x16,
        /// MiddleCenter gives x = (100-16)/2 = 42 and y = (20-16)/2 = 2; a top or left alignment
        /// leaves the area's corner.
        /// </summary>
        private static Rectangle Align(Rectangle area, Size size, ContentAlignment alignment)
        {
            int x = area.Left, y = area.Top;
            if ((alignment & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
                x = area.Left + (area.Width - size.Width) / 2;
            else if ((alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
                x = area.Right - size.Width;
            if ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
                y = area.Top + (area.Height - size.Height) / 2;
            else if ((alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
                y = area.Bottom - size.Height;
            return new Rectangle(new Point(x, y), size);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Highlight wins over hover, which wins over the normal colour; a transparent
            // BackColor is replaced by the parent's colour so the fill matches it, and stays as is
            // without a parent.
            Color back = highlighted && !HighlightColor.IsEmpty ? HighlightColor
                : hovered && !HoverColor.IsEmpty ? HoverColor
                : BackColor == Color.Transparent && Parent != null ? Parent.BackColor : BackColor;
            using (Brush brush = new SolidBrush(back))
                g.FillRectangle(brush, ClientRectangle);

            // AlternateState makes the button look pressed regardless of the mouse.
            bool down = pressed || alternateState;
            // Image and text rectangles are both derived from this padded area, so the one-pixel
            // shift below moves them together.
            Rectangle area = new Rectangle(Padding.Left, Padding.Top, ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
            if (down && DrawDownInPressedState)
                area.Offset(1, 1);

            Image image = hovered && imageOver != null ? imageOver : imageNorm;
            Rectangle textArea = area;
            if (image != null)
            {
                bool hasText = !string.IsNullOrEmpty(Text);
                // With a text, the image keeps its vertical alignment but sits at the left, the text beside it.
                Rectangle imageRect = Align(area, DrawnImageSize, hasText ? LeftOf(ImageAlign) : ImageAlign);
                if (Enabled)
                {
                    g.DrawImage(image, imageRect);
                }
                else
                {
                    // DrawImageDisabled only takes a position and draws at the image's own size,
                    // so a copy scaled to imageRect is made first and disposed after drawing.
                    using (Bitmap scaled = new Bitmap(image, imageRect.Size))
                        ControlPaint.DrawImageDisabled(g, scaled, imageRect.Left, imageRect.Top, back);
                }
                if (hasText)
                    textArea = new Rectangle(imageRect.Right + textHOffset, area.Top, System.Math.Max(0, area.Right - imageRect.Right - textHOffset), area.Height);
            }
            else
            {
                // Without an image, TextHOffset acts as a left indent for the text.
                textArea.X += textHOffset;
                textArea.Width -= textHOffset;
            }
            textArea.Offset(0, textVOffset);
            if (!string.IsNullOrEmpty(Text))
            {
                // Disabled grey overrides everything; the hover colour applies only when
                // TextHighlightColor is set.
                Color color = !Enabled ? SystemColors.GrayText : hovered && !TextHighlightColor.IsEmpty ? TextHighlightColor : ForeColor;
                // Long text is kept on one line and cut with an ellipsis within textArea.
                TextRenderer.DrawText(g, Text, Font, textArea, color, TextFlags(TextAlign) | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            }
            // With DrawFocusOnPressed the focus rectangle appears only while the button looks
            // down; otherwise it follows ShowFocusCues. It is inset one pixel from the edge.
            if (Focused && (DrawFocusOnPressed ? down : ShowFocusCues))
                ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(ClientRectangle, -1, -1));
        }

        /// <summary>
        /// Keeps the row of an alignment but moves it to the left column, e.g. TopCenter becomes
        /// TopLeft and MiddleRight becomes MiddleLeft; any value matching neither middle nor bottom
        /// is treated as top.
        /// </summary>
        private static ContentAlignment LeftOf(ContentAlignment alignment)
        {
            if ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
                return ContentAlignment.MiddleLeft;
            if ((alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
                return ContentAlignment.BottomLeft;
            return ContentAlignment.TopLeft;
        }

        /// <summary>
        /// Translates ContentAlignment into TextFormatFlags; Left and Top are zero-valued flags, so
        /// a top-left alignment yields no bits. Example: BottomRight becomes Right | Bottom,
        /// MiddleCenter becomes HorizontalCenter | VerticalCenter.
        /// </summary>
        private static TextFormatFlags TextFlags(ContentAlignment alignment)
        {
            TextFormatFlags flags = TextFormatFlags.Left;
            if ((alignment & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0)
                flags = TextFormatFlags.HorizontalCenter;
            else if ((alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0)
                flags = TextFormatFlags.Right;
            if ((alignment & (ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight)) != 0)
                flags |= TextFormatFlags.VerticalCenter;
            else if ((alignment & (ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight)) != 0)
                flags |= TextFormatFlags.Bottom;
            return flags;
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            hovered = true;
            Invalidate();
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            hovered = false;
            // Clearing pressed here means dragging off the button while holding the mouse doesn't
            // leave it drawn down.
            pressed = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button marks the control pressed; OnMouseUp clears the flag for any
            // button.
            if (e.Button == MouseButtons.Left)
            {
                pressed = true;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            pressed = false;
            Invalidate();
        }
    }
}
