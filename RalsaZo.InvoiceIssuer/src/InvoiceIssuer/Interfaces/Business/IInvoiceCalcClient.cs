/*
 * Posts a body to a base URL and route, returning InvoiceCalcResponse.
 */
using RalsaZo.InvoiceIssuer.Models.Fiscal;

namespace RalsaZo.InvoiceIssuer.Interfaces.Business
{
    public interface IInvoiceCalcClient
    {
        InvoiceCalcResponse Post(string baseUrl, string route, object body);
    }
}
