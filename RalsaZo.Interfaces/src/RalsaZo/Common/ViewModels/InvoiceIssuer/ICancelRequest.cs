/*
 * Cancellation request that adds invoice number, series, year, justification, receipt,
 * authorization protocol and company identifiers to the shared request fields.
 */
using RalsaZo.Common.ViewModels.InvoiceIssuer;

namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface ICancelRequest : IRequest
    {
        string InvoiceNumber { get; }
        int InvoiceSerie { get; }
        int InvoiceYear { get; }
        string Justification { get; }
        string Receipt { get; }
        string AuthorizationProtocol { get; }
        string CompanyCnpj { get; }
        string CompanyIM { get; }
    }
}
