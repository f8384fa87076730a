#if !NET9_0_OR_GREATER
using System.Net.Http;

static class HttpClientPolyfills
{
    public static HttpResponseMessage Send(this HttpClient client, HttpRequestMessage request)
        => client.SendAsync(request).GetAwaiter().GetResult();
}
#endif
