#if !NETSTANDARD2_1_OR_GREATER && !NET

static class StreamPolyfills
{
    public static void ReadExactly(this System.IO.Stream stream, byte[] buffer, int offset, int count)
    {
        int totalRead = 0;
        while (totalRead < count)
        {
            int bytesRead = stream.Read(buffer, offset + totalRead, count - totalRead);
            if (bytesRead <= 0)
            {
                throw new System.IO.EndOfStreamException();
            }
            totalRead += bytesRead;
        }
    }
}
#endif
