/*
 * Bodies for cancelling an order with a cancellationCode and details, and for acknowledging an
 * event by its id.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [IgnoreAngularGenerator]
    public class OrderCancelRequest
    {
        public string cancellationCode { get; set; }
        public string details { get; set; }
    }

    [IgnoreAngularGenerator]
    public class EventAcknowledgeRequest
    {
        public string id { get; set; }
    }
}
