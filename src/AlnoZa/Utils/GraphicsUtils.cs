using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AlnoZa.Utils
{
    public static class GraphicsUtils
    {
        /// <summary>
        /// Scales a video thumbnail to width x height. The middle of the picture is cut to the
        /// target's proportions first, which drops the black bars a 4:3 thumbnail of a wide video
        /// carries.
        /// </summary>
        public static Image AdjustYouTubeThumbnail(Image image, int width, int height)
        {
            Rectangle source = new Rectangle(0, 0, image.Width, image.Height);
            double target = (double)width / height;
            if ((double)image.Width / image.Height < target)
            {
                int cropped = (int)Math.Round(image.Width / target);
                source = new Rectangle(0, (image.Height - cropped) / 2, image.Width, cropped);
            }
            else
            {
                int cropped = (int)Math.Round(image.Height * target);
                source = new Rectangle((image.Width - cropped) / 2, 0, cropped, image.Height);
            }
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, new Rectangle(0, 0, width, height), source, GraphicsUnit.Pixel);
            }
            return result;
        }
    }
}
