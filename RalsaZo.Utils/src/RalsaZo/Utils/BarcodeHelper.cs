/*
 * Renders strings as Code 128 barcodes or QR codes with ZXing, returning a Bitmap, JPEG bytes or
 * Base64 text of those bytes. The byte and Base64 methods encode the image as JPEG and dispose the
 * bitmap themselves. GetBarcodeBitmap hands an undisposed Bitmap to its caller.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using ZXing;
using ZXing.Common;

namespace RalsaZo.Utils
{
    public static class BarcodeHelper
    {
        public static byte[] GetBarcodeBitmapByteArray(string barCode)
        {
            var barCodewriter = new BarcodeWriter();
            barCodewriter.Format = BarcodeFormat.CODE_128;
            // Height is 30 pixels and width is left to the writer. PureBarcode drops the
            // human-readable text under the bars.
            barCodewriter.Options = new EncodingOptions
            {
                Height = 30,
                PureBarcode = true
            };

            using (var bitmap = barCodewriter.Write(barCode))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // JPEG is lossy, so bar edges in the saved bytes may be softened.
                    bitmap.Save(ms, ImageFormat.Jpeg);
                    return ms.ToArray();
                }
            }
        }

        public static System.Drawing.Bitmap GetBarcodeBitmap(string barCode)
        {
            var barCodewriter = new BarcodeWriter();
            barCodewriter.Format = BarcodeFormat.CODE_128;
            barCodewriter.Options = new EncodingOptions
            {
                Height = 30,
                PureBarcode = true
            };

            // The caller owns the returned Bitmap and must dispose it.
            return barCodewriter.Write(barCode);
        }
        public static string GetBase64Barcode(string barCode)
        {
            // Plain Base64 of the JPEG bytes, with no data-URI prefix.
            return Convert.ToBase64String(GetBarcodeBitmapByteArray(barCode));
        }

        public static string GetBase64QRcode(string qrCode, int width = 160, int height = 160)
        {
            var barCodewriter = new BarcodeWriter();
            barCodewriter.Format = BarcodeFormat.QR_CODE;
            // Margin 0 leaves no quiet zone around the symbol. Width and height default to 160
            // pixels.
            barCodewriter.Options = new EncodingOptions
            {
                Height = height,
                Width = width,
                Margin = 0
            };
            using (var bitmap = barCodewriter.Write(qrCode))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    bitmap.Save(ms, ImageFormat.Jpeg);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }
    }
}
