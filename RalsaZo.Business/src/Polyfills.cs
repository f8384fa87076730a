using System.IO;
using System.Net.Http;

/// <summary>
/// Polyfills necessários para projetos .NET Framework compilando com compatibilidade a .NET Standard 2.0
/// </summary>
internal static class HttpClientPolyfills
{
    /// <summary>
    /// Polyfill para HttpClient.Send que não existe no .NET Standard 2.0 / .NET Framework 4.8
    /// </summary>
    public static HttpResponseMessage Send(this HttpClient client, HttpRequestMessage request)
    {
        // Blocks the calling thread until the async send completes; the response is returned
        // undisposed, so the caller owns it.
        return client.SendAsync(request).GetAwaiter().GetResult();
    }
}

/// <summary>
/// Polyfill para Stream.ReadExactly que só existe a partir do .NET 7
/// </summary>
internal static class StreamPolyfills
{
    public static void ReadExactly(this Stream stream, byte[] buffer, int offset, int count)
    {
        int totalRead = 0;
        while (totalRead < count)
        {
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading into the
            // remaining slice until count bytes are filled.
            int bytesRead = stream.Read(buffer, offset + totalRead, count - totalRead);
            // A zero read means the stream ended before count bytes arrived; throwing avoids
            // returning a partly filled buffer. A count of zero reads nothing.
            if (bytesRead <= 0)
                throw new EndOfStreamException();
            totalRead += bytesRead;
        }
    }
}
