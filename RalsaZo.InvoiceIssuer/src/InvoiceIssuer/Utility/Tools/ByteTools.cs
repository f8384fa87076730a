/*
 * Two byte helpers: Decompress inflates GZip bytes in memory, and GetStringFromByte reads bytes as
 * UTF-8, so the two can be chained to get text.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class ByteTools
    {
        /// <summary>
        /// Inflates GZip data (the docZip of the distribution service).
        /// </summary>
        public static byte[] Decompress(byte[] data)
        {
            using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                // Input that is not GZip makes CopyTo throw InvalidDataException, and both streams
                // are disposed either way.
                input.CopyTo(output);
                return output.ToArray();
            }
        }

        public static string GetStringFromByte(byte[] data)
        {
            // Invalid UTF-8 sequences become U+FFFD instead of throwing, while a null array
            // throws.
            return Encoding.UTF8.GetString(data);
        }
    }
}
