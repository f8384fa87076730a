/*
 * Adds ReadExactly to Stream. It loops on Read until count bytes fill the buffer from offset,
 * because a single Read may return fewer bytes.
 */
using System.IO;

internal static class StreamPolyfills
{
    public static void ReadExactly(
        this Stream stream,
        byte[] buffer,
        int offset,
        int count)
    {
        var read = 0;

        while (read < count)
        {
            var r = stream.Read(buffer, offset + read, count - read);

            // Read returns 0 at end of stream. Without this throw the loop would spin forever; for
            // example, count 10 with only 6 bytes left ends here.
            if (r <= 0)
                throw new EndOfStreamException();

            read += r;
        }
    }
}
