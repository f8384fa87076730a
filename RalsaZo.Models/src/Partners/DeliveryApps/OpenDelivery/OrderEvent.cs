/*
 * Links an eventId and eventType to an orderId. createdAt is non-nullable, so if it is never set
 * it reads DateTime.MinValue.
 */
using System;
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class OrderEvent
    {
        public string eventId { get; set; }
        public string orderId { get; set; }
        public string eventType { get; set; }
        public DateTime createdAt { get; set; }
    }
}
