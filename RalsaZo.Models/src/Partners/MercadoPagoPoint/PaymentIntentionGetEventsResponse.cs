/*
 * Holds one event of a payment intent: its id, creation time and status string.
 */
using System;
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class PaymentIntentionGetEventsResponse
    {
        public string payment_intent_id { get; set; }
        public DateTime created_on { get; set; }
        public string status { get; set; }
    }
}
