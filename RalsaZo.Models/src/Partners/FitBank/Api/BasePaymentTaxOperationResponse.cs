/*
 * Result of a tax payment operation, carrying a numeric document number and a URL.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class BasePaymentTaxOperationResponse : BaseApiResponse
    {
        public int DocumentNumber { get; set; }
        public string Url { get; set; }
    }
}
