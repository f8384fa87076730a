/*
 * Response that adds one provider-enabled flag to the common response.
 */
namespace RalsaZo.Common.ViewModels.InvoiceIssuer
{
    public interface ICheckProviderEnabledResponse : IResponse
    {
        bool IsProviderEnabled { get; }
    }
}
