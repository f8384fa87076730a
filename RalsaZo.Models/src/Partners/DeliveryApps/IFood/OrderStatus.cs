/*
 * Order states numbered 0 to 7 in listed order; PLACED, as 0, is the default value.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [IgnoreAngularGenerator]
    public enum OrderStatus
    {
        PLACED = 0,
        CONFIRMED = 1,
        INTEGRATED = 2,
        CANCELLED = 3,
        CANCELLATION_REQUEST_FAILED = 4,
        DISPATCHED = 5,
        DELIVERED = 6,
        CONCLUDED = 7
    }
}
