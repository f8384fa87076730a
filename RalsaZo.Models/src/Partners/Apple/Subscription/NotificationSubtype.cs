/*
 * Subtype names kept as const strings, so they can serve as switch case labels and compare by
 * exact, case-sensitive text.
 */
namespace RalsaZo.Models.Partners.Apple.Subscription
{
    public static class NotificationSubtype
    {
        public const string ACCEPTED = "ACCEPTED";
        public const string AUTO_RENEW_DISABLED = "AUTO_RENEW_DISABLED";
        public const string AUTO_RENEW_ENABLED = "AUTO_RENEW_ENABLED";
        public const string BILLING_RECOVERY = "BILLING_RECOVERY";
        public const string BILLING_RETRY = "BILLING_RETRY";
        public const string DOWNGRADE = "DOWNGRADE";
        public const string FAILURE = "FAILURE";
        public const string GRACE_PERIOD = "GRACE_PERIOD";
        public const string INITIAL_BUY = "INITIAL_BUY";
        public const string PENDING = "PENDING";
        /// <summary>
        /// PRICE_INCREASE has the same text as NotificationType.PRICE_INCREASE, so a bare string
        /// cannot tell a type from a subtype.
        /// </summary>
        public const string PRICE_INCREASE = "PRICE_INCREASE";
        public const string PRODUCT_NOT_FOR_SALE = "PRODUCT_NOT_FOR_SALE";
        public const string RESUBSCRIBE = "RESUBSCRIBE";
        public const string SUMMARY = "SUMMARY";
        public const string UPGRADE = "UPGRADE";
        public const string VOLUNTARY = "VOLUNTARY";
    }
}
