/*
 * Carries a new intent; amount is an int, so unlike PaymentRefundRequest's decimal it holds no
 * fraction.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class PaymentIntentionRequest
    {
        public int amount { get; set; }
        public IntentionAdditionalInfo additional_info { get; set; }
        public PaymentInfo payment { get; set; }
        public string description { get; set; }
    }
}
