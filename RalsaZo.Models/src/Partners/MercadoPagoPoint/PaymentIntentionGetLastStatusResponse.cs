/*
 * Holds only the latest status string and the time it was created.
 */
using System;
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class PaymentIntentionGetLastStatusResponse
    {
        public DateTime created_on { get; set; }
        public string status { get; set; }
    }
}
