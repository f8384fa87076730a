/*
 * Transaction kinds whose values are display-style text with spaces and hyphens rather than the
 * constant names; comparisons must match that exact text.
 */
namespace RalsaZo.Models.Partners.Apple.Subscription
{
    public static class TransactionType
    {
        public const string AUTO_RENEWABLE = "Auto-Renewable Subscription";
        public const string NON_CONSUMABLE = "Non-Consumable";
        public const string CONSUMABLE = "Consumable";
        public const string NON_RENEWING = "Non-Renewing Subscription";
    }
}
