/*
 * Common fields inherited by the issuer responses; unlike the request interfaces, every member has
 * a setter, so callers can fill them in after construction.
 */
using System.Collections.Generic;
using System.Net;

namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface IResponse
    {
        HttpStatusCode HttpStatusCode { get; set; }
        int Code { get; set; }
        bool Success { get; set; }
        List<string> Messages { get; set; }
        string RequestXmlUrl { get; set; }
        string ResponseXmlUrl { get; set; }
    }
}
