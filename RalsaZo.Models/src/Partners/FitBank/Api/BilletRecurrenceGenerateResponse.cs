/*
 * Recurring billet result with no fields beyond the shared generation response.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletRecurrenceGenerateResponse : BilletBaseGenerateResponse
    {
    }
}
