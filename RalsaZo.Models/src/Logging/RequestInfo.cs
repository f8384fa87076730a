/*
 * Implements IRequestInfo with a request ID, url, HTTP verb, install ID, client IP and auth token
 * for one request.
 */
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.Models.Logging
{
    public class RequestInfo : IRequestInfo
    {
        public string RequestID { get; set; }          
        public string Url { get; set; }
        public string HttpVerb { get; set; }
        public int InstallID { get; set; }
        public string Ip { get; set; }
        public string AuthToken { get; set; }
    }
}
