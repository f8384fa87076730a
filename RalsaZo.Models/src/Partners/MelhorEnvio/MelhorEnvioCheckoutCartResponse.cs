/*
 * Wraps a MelhorEnvioCartPurchaseResponse in purchase, which is null until assigned, alongside
 * five string fields.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio
{
    public class MelhorEnvioCheckoutCartResponse
    {
        public MelhorEnvioCartPurchaseResponse purchase { get; set; }
        public string digitable { get; set; }
        public string redirect { get; set; }
        public string message { get; set; }
        public string token { get; set; }
        public string payment_id { get; set; }
    }
}
