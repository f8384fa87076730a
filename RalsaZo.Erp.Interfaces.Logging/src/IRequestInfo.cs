/*
 * Declares per-request context for the logger: request ID, URL, verb, install ID, client IP and
 * auth token.
 */
namespace RalsaZo.Erp.Interfaces.Logging;
public interface IRequestInfo
    {
        string RequestID { get; set; }
        string Url { get; set; }
        string HttpVerb { get; set; }
        int InstallID { get; set; }
        string Ip { get; set; }
        string AuthToken { get; set; }

    }
