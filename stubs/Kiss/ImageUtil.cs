// Stand-in for the Kiss framework's image helpers (Kiss.Utils.Imaging), on System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Kiss.Utils.Imaging
{
    public static class ImageUtil
    {
        public static void SaveImage(Image image, string path, ImageFormat format)
        {
            image.Save(path, format);
        }

        /// <summary>
        /// Scales the image to cover width x height and cuts the centre out, so the result fills it.
        /// </summary>
        public static Image GetThumbnailImageWithCutOut(Image image, int width, int height)
        {
            double scale = Math.Max((double)width / image.Width, (double)height / image.Height);
            int sourceWidth = (int)Math.Round(width / scale);
            int sourceHeight = (int)Math.Round(height / scale);
            var source = new Rectangle((image.Width - sourceWidth) / 2, (image.Height - sourceHeight) / 2, sourceWidth, sourceHeight);
            return Draw(image, source, width, height);
        }

        /// <summary>
        /// Scales the image within width x height, keeping its proportions when keepRatio is set.
        /// </summary>
        public static Image GetThumbnailImageEx(Image image, int width, int height, bool keepRatio)
        {
            if (keepRatio)
            {
                double scale = Math.Min((double)width / image.Width, (double)height / image.Height);
                width = Math.Max(1, (int)Math.Round(image.Width * scale));
                height = Math.Max(1, (int)Math.Round(image.Height * scale));
            }
            return Draw(image, new Rectangle(0, 0, image.Width, image.Height), width, height);
        }

        private static Image Draw(Image image, Rectangle source, int width, int height)
        {
            var result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, new Rectangle(0, 0, width, height), source, GraphicsUnit.Pixel);
            }
            return result;
        }
    }
}
