/*
 * Two notification type enums for one-time products and subscriptions, both numbered from 1, so
 * their default 0 names no member. They are separate types, so value 1 means purchased in one and
 * recovered in the other.
 */
namespace RalsaZo.Models.Partners.Google.Subscription
{
    public enum OneTimeNotificationType
    {
        ONE_TIME_PRODUCT_PURCHASED = 1,
        ONE_TIME_PRODUCT_CANCELED = 2,
    }

    public enum SubscriptionNotificationType
    {
        SUBSCRIPTION_RECOVERED = 1,
        SUBSCRIPTION_RENEWED = 2,
        SUBSCRIPTION_CANCELED = 3,
        SUBSCRIPTION_PURCHASED = 4,
        SUBSCRIPTION_ON_HOLD = 5,
        SUBSCRIPTION_IN_GRACE_PERIOD = 6,
        SUBSCRIPTION_RESTARTED = 7,
        SUBSCRIPTION_PRICE_CHANGE_CONFIRMED = 8,
        SUBSCRIPTION_DEFERRED = 9,
        SUBSCRIPTION_PAUSED = 10,
        SUBSCRIPTION_PAUSE_SCHEDULE_CHANGED = 11,
        SUBSCRIPTION_REVOKED = 12,
        SUBSCRIPTION_EXPIRED = 13
    }
}
