/*
 * Holds an intent's state, ids, description, amount and a nested payment carrying a long id.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class PaymentIntentionGetResponse
    {
        public string state { get; set; }
        public string id { get; set; }
        public string device_id { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Null until a payment is attached, so reading payment.id needs a null check.
        /// </summary>
        public PaymentItem payment { get; set; }

        public class PaymentItem
        {
            public long id { get; set; }
        }
        public decimal amount { get; set; }
    }
}
