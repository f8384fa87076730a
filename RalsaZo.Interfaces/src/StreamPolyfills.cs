/*
 * Adds ReadExactly to Stream, which reads repeatedly until count bytes are filled.
 */
using System.IO;

internal static class StreamPolyfills
{
    public static void ReadExactly(this Stream stream, byte[] buffer, int offset, int count)
    {
        int left = count;
        while (left > 0)
        {
            // Writes after the bytes already read: with count 10 and 4 read, it writes at offset +
            // 4 for up to 6 bytes.
            int read = stream.Read(buffer, offset + (count - left), left);
            // A stream that ends early throws instead of returning with fewer bytes.
            if (read <= 0)
                throw new EndOfStreamException();
            left -= read;
        }
    }
}
