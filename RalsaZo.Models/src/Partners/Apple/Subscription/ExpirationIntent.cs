/*
 * Numbered reasons a subscription expired; NONE is 0 and is also the default value.
 */
namespace RalsaZo.Models.Partners.Apple.Subscription
{
    public enum ExpirationIntent
    {
        NONE = 0,
        CANCELED = 1,
        BILLING_ERROR = 2,
        EXPIRED_BY_PRICE = 3,
        UNAVAILABLE = 4,
        EXPIRED = 5,
    }
}
