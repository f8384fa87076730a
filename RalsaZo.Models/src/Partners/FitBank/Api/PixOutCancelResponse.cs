/*
 * Cancellation result with no fields beyond the base response.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixOutCancelResponse : BaseApiResponse
    {
    }
}
