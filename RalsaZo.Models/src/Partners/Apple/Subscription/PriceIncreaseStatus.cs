/*
 * Price increase consent flag; NO_CONSENT is 0 and therefore the default value.
 */
namespace RalsaZo.Models.Partners.Apple.Subscription
{
    public enum PriceIncreaseStatus
    {
        NO_CONSENT = 0,
        CONSENT = 1
    }
}
