/*
 * Extension methods that copy the remaining bytes of one stream into another, with MemoryStream
 * overloads that read from or write into the stream's internal buffer directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RalsaZo.Utils
{
    public static class StreamHelper
    {
        public static void CopyTo(this Stream src, Stream dest)
        {
            // For seekable sources the buffer is capped at the bytes left, up to 8192. A source
            // already at its end gives a zero-length buffer, so the first read returns 0 and the
            // loop stops.
            var array = new byte[src.CanSeek ? Math.Min((int)(src.Length - src.Position), 0x2000) : 0x2000];
            int count;

            do
            {
                count = src.Read(array, 0, array.Length);
                dest.Write(array, 0, count);
            }
            while (count != 0);
        }

        public static void CopyTo(this MemoryStream src, Stream dest)
        {
            // Writes straight from the internal buffer and leaves src.Position where it was.
            dest.Write(src.GetBuffer(), (int)src.Position, (int)(src.Length - src.Position));
        }

        public static void CopyTo(this Stream src, MemoryStream dest)
        {
            if (src.CanSeek)
            {
                var pos = (int)dest.Position;
                // Example: dest at position 10 with 100 bytes left in src gives length 110, filled
                // from index 10. dest.Position stays 10.
                var length = (int)(src.Length - src.Position) + pos;

                dest.SetLength(length);
                while (pos < length)
                    pos += src.Read(dest.GetBuffer(), pos, length - pos);
            }
            else
            {
                src.CopyTo(dest);
            }
        }
    }
}
