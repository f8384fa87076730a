/*
 * Issue request with the same two members as the printable-invoice request: the invoice and its
 * tax matrix list.
 */
using RalsaZo.Common.ViewModels.InvoiceIssuer;
using RalsaZo.Interfaces.Fiscal;
using System.Collections.Generic;

namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface IIssueRequest : IRequest
    {
        IInvoice Invoice { get; }
        IEnumerable<ITaxMatrix> TaxMatrixList { get; }
    }
}
