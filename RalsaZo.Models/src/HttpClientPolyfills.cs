/*
 * Gives HttpClient a synchronous Send extension that blocks on SendAsync until the response
 * arrives.
 */
using System.Net.Http;

internal static class HttpClientPolyfills
{
    public static HttpResponseMessage Send(
        this HttpClient client,
        HttpRequestMessage request)
    {
        // GetAwaiter().GetResult() rethrows the task's own exception rather than wrapping it in an
        // AggregateException as .Result would.
        return client
            .SendAsync(request)
            .GetAwaiter()
            .GetResult();
    }
}
