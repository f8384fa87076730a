/*
 * Request to cancel a billet by its string document number, with two decimal rate amounts.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BilletCancelRequest : BaseApiRequest
    {
        public string DocumentNumber { get; set; }
        public decimal RateSent { get; set; }
        public decimal RateValue { get; set; }
    }
}
