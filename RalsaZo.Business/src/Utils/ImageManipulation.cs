using System.Drawing;
using System.Drawing.Imaging;

namespace RalsaZo.Utils
{
    public static class ImageManipulation
    {
        /// <summary>
        /// The file extension of the image's own format (jpg, png, gif, bmp, tiff, ico); any other
        /// format gives "png".
        /// </summary>
        public static string GetFileExtension(this Image image)
        {
            var format = image.RawFormat.Guid;
            if (format == ImageFormat.Jpeg.Guid) return "jpg";
            if (format == ImageFormat.Gif.Guid) return "gif";
            if (format == ImageFormat.Bmp.Guid) return "bmp";
            if (format == ImageFormat.Tiff.Guid) return "tiff";
            if (format == ImageFormat.Icon.Guid) return "ico";
            return "png";
        }
    }
}
