/*
 * Issue result, adding receipt, invoice number and authorization protocol to the common response
 * fields.
 */
namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface IIssueResponse : IResponse
    {
        string Receipt { get; }
        string InvoiceNumber { get; }
        string AuthorizationProtocol { get; }
    }
}
