/*
 * Webhook payload carrying only the beneficiary of a payment order.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class WebhookPaymentOrderBeneficiaryStatusUpdate : WebhookRequest
    {
        public WebhookPaymentOrderBeneficiary Beneficiary { get; set; }
    }
}
