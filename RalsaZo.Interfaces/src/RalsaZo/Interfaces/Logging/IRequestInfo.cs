/*
 * Per-request context whose fields match those on ILog; InstallID is a plain int here but nullable
 * on ILog.
 */
namespace RalsaZo.Interfaces.Logging
{
    public interface IRequestInfo
    {
        string RequestID { get; set; }
        string Url { get; set; }
        string HttpVerb { get; set; }
        int InstallID { get; set; }
        string Ip { get; set; }
        string InvoiceSerie { get; set; }
        long? InvoiceNumber { get; set; }
    }
}
