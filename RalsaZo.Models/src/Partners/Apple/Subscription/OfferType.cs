/*
 * Offer kinds numbered from 1, so default(OfferType), which is 0, names no member.
 */
namespace RalsaZo.Models.Partners.Apple.Subscription
{
    public enum OfferType
    {
        Introductory = 1,
        Promotional = 2,
        Code = 3
    }
}
