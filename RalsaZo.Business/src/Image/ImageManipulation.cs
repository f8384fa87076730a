/*
 * Fits an image inside a target size without distorting it: one scale factor from the tighter
 * side, rounded draw dimensions, offsets chosen by the two alignment enums, then a draw onto a new
 * canvas cleared to the background colour. The caller owns the returned bitmap and must dispose
 * it, and the source image is not disposed.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RalsaZo.Library.ImageManipulation
{
    public enum VerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public static class ImageExtensions
    {
        /// <summary>
        /// Scales the image to fit inside size, keeping its proportions, on a canvas of that size
        /// filled with the background colour; the image is placed by the alignments.
        /// </summary>
        public static Image ResizeImage(this Image image, Size size, Color background, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment)
        {
            // The smaller ratio wins so that both sides fit: 400x200 into 100x100 gives ratios
            // 0.25 and 0.5, so the scale is 0.25 and the image is drawn at 100x50.
            double scale = System.Math.Min((double)size.Width / image.Width, (double)size.Height / image.Height);
            int width = (int)System.Math.Round(image.Width * scale);
            int height = (int)System.Math.Round(image.Height * scale);

            // Integer halving: that 100x50 image centred vertically gets y = (100 - 50) / 2 = 25,
            // and any value other than the first two named members lands on the far edge.
            int x = horizontalAlignment == HorizontalAlignment.Left ? 0 : horizontalAlignment == HorizontalAlignment.Center ? (size.Width - width) / 2 : size.Width - width;
            int y = verticalAlignment == VerticalAlignment.Top ? 0 : verticalAlignment == VerticalAlignment.Middle ? (size.Height - height) / 2 : size.Height - height;

            Bitmap result = new Bitmap(size.Width, size.Height);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.Clear(background);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.DrawImage(image, x, y, width, height);
            }
            return result;
        }
    }
}
