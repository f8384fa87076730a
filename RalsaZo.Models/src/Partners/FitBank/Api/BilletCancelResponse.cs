/*
 * Cancellation result that adds no fields to the base response.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletCancelResponse : BaseApiResponse
    {
    }
}
