/*
 * HTTP client choices, numbered 0 to 2.
 */
namespace RalsaZo.Interfaces.Net
{
    public enum HttpClients
    {
        RestSharp=0,
        CURL=1,
        Redundant=2
    }
}
