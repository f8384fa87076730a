/*
 * Returns the created intent's id and its device_id.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class PaymentIntentionResponse
    {
        public string id { get; set; }
        public string device_id { get; set; }
    }
}
