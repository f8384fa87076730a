/*
 * Reply to company registration, returning only a token string.
 */
namespace RalsaZo.Common.ViewModels.InvoiceIssuer.Company
{
    public interface IRegisterResponse
    {
        string Token { get; }
    }
}
