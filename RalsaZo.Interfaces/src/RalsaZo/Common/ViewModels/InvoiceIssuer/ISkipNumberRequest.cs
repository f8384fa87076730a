/*
 * Request to skip a range of invoice numbers, from StartNumber to EndNumber, for one company,
 * series and year.
 */
using RalsaZo.Common.ViewModels.InvoiceIssuer;

namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface ISkipNumberRequest : IRequest
    {
        int Year { get; }
        string CompanyCnpj { get; }
        int InvoiceSerie { get; }
        int StartNumber { get; }
        int EndNumber { get; }
    }
}
