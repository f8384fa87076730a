/*
 * Webhook payload carrying only a payment order whose status changed.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class WebhookPaymentOrderStatusUpdate : WebhookRequest
    {
        public WebhookPaymentOrder PaymentOrder { get; set; }
    }
}
