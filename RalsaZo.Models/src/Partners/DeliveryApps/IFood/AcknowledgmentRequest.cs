/*
 * createdAt is a non-nullable DateTime, so if it is never set it reads DateTime.MinValue rather
 * than null.
 */
using System;
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class AcknowledgmentRequest
    {
        public DateTime createdAt { get; set; }
        public string fullCode { get; set; }
        public string code { get; set; }
        public string orderId { get; set; }
        public string id { get; set; }
    }
}
