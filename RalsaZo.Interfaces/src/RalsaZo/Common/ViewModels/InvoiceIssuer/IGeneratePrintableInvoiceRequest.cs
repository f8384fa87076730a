/*
 * Request to render a printable invoice, pairing the invoice with its list of tax matrix entries.
 */
using RalsaZo.Common.ViewModels.InvoiceIssuer;
using RalsaZo.Interfaces.Fiscal;
using System.Collections.Generic;

namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface IGeneratePrintableInvoiceRequest : IRequest
    {
        IInvoice Invoice { get; }
        IEnumerable<ITaxMatrix> TaxMatrixList { get; }
    }
}
