/*
 * Response carrying the rendered printable invoice as a string.
 */
namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface IGeneratePrintableInvoiceResponse : IResponse
    {
        string PrintableInvoice { get; }
    }
}
