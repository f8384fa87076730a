/*
 * Identifies an order by OrderId and id, with its creation time and fullCode, and has the
 * inherited Error slot.
 */
using System;
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [Common.IgnoreAngularGenerator()]
    public class OrderSummary : BaseModel
    {
        public string OrderId { get; set; }
        public string id { get; set; }
        public DateTime createdAt { get; set; }
        public string fullCode { get; set; }
    }
}
