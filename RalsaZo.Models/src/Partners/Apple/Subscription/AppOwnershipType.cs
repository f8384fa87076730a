/*
 * String constants for app ownership type, each value spelled exactly as its name.
 */
namespace RalsaZo.Models.Partners.Apple.Subscription
{
    public static class AppOwnershipType
    {
        public const string FAMILY_SHARED = "FAMILY_SHARED";
        public const string PURCHASED = "PURCHASED";
    }
}
