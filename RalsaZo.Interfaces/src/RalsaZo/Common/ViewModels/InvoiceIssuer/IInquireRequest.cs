/*
 * Inquiry request whose Type picks a receipt or invoice lookup; here InvoiceSerie is a string,
 * while cancel and skip requests use an int series.
 */
using RalsaZo.Common.ViewModels.InvoiceIssuer;
using RalsaZo.Enums.InvoiceIssuer;
using System;

namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface IInquireRequest : IRequest
    {
        InquireType Type { get; }
        string Receipt { get; }
        string InvoiceNumber { get; }
        string InvoiceSerie { get; }
        string CompanyCnpj { get; }
        string CompanyIM { get; }
    }
}
