/*
 * Lets the list's background image be hidden and shown again without the caller keeping a copy of
 * it. While drawing is off, the image is parked in a field and the base property is null, and both
 * the getter and setter of BackgroundImage are redirected to that field.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// A ListView whose background image can be switched off and on without losing it.
    /// </summary>
    public class SkinListView : ListView
    {
        private bool drawBackgroundImage = true;
        /// <summary>
        /// Holds the image only while DrawBackgroundImage is false; it is null otherwise.
        /// </summary>
        private Image hiddenImage;

        /// <summary>Whether the list shows its BackgroundImage.</summary>
        [DefaultValue(true)]
        public bool DrawBackgroundImage
        {
            get { return drawBackgroundImage; }
            set
            {
                if (drawBackgroundImage == value)
                    return;
                drawBackgroundImage = value;
                if (value)
                {
                    // Restoring moves the image back and clears the field, so only one place ever
                    // holds it.
                    base.BackgroundImage = hiddenImage;
                    hiddenImage = null;
                }
                else
                {
                    hiddenImage = base.BackgroundImage;
                    base.BackgroundImage = null;
                }
            }
        }

        public override Image BackgroundImage
        {
            // Callers get the same image whether or not it is being drawn.
            get { return drawBackgroundImage ? base.BackgroundImage : hiddenImage; }
            set
            {
                if (drawBackgroundImage)
                    base.BackgroundImage = value;
                else
                    hiddenImage = value;
            }
        }
    }
}
