/*
 * One polled event: an OrderStatus code, a correlationId, a createdAt time and the event id.
 */
using RalsaZo.Models.Common;
using System;

namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [IgnoreAngularGenerator]
    public class PollingResponse
    {
        public OrderStatus code { get; set; }
        public string correlationId { get; set; }
        public DateTime createdAt { get; set; }
        public string id { get; set; }
    }
}
