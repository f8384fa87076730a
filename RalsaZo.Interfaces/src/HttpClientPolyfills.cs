/*
 * Adds a synchronous Send to HttpClient by blocking the caller on SendAsync until the response
 * arrives.
 */
using System.Net.Http;

internal static class HttpClientPolyfills
{
    public static HttpResponseMessage Send(this HttpClient client, HttpRequestMessage request)
    {
        return client.SendAsync(request).GetAwaiter().GetResult();
    }
}
