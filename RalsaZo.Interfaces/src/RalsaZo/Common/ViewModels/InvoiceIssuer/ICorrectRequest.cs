/*
 * Correction request that adds correction text, justification, receipt, authorization protocol and
 * company CNPJ to the shared fields, with no invoice number.
 */
using RalsaZo.Common.ViewModels.InvoiceIssuer;

namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface ICorrectRequest : IRequest
    {
        string Correction { get; }
        string Justification { get; }
        string Receipt { get; }
        string AuthorizationProtocol { get; }
        string CompanyCnpj { get; }
    }
}
