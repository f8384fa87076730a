/*
 * Notification type names as const strings whose text equals each constant's name, usable directly
 * in switch labels.
 */
namespace RalsaZo.Models.Partners.Apple.Subscription
{
    public static class NotificationType
    {
        public const string CONSUMPTION_REQUEST = "CONSUMPTION_REQUEST";
        public const string DID_CHANGE_RENEWAL_PREF = "DID_CHANGE_RENEWAL_PREF";
        public const string DID_CHANGE_RENEWAL_STATUS = "DID_CHANGE_RENEWAL_STATUS";
        public const string DID_FAIL_TO_RENEW = "DID_FAIL_TO_RENEW";
        public const string DID_RENEW = "DID_RENEW";
        public const string EXPIRED = "EXPIRED";
        public const string GRACE_PERIOD_EXPIRED = "GRACE_PERIOD_EXPIRED";
        public const string OFFER_REDEEMED = "OFFER_REDEEMED";
        public const string PRICE_INCREASE = "PRICE_INCREASE";
        public const string REFUND = "REFUND";
        public const string REFUND_DECLINED = "REFUND_DECLINED";
        /// <summary>
        /// RENEWAL_EXTENDED and RENEWAL_EXTENSION are different strings, so a check for one never
        /// matches the other.
        /// </summary>
        public const string RENEWAL_EXTENDED = "RENEWAL_EXTENDED";
        public const string RENEWAL_EXTENSION = "RENEWAL_EXTENSION";
        public const string REVOKE = "REVOKE";
        public const string SUBSCRIBED = "SUBSCRIBED";
        /// <summary>
        /// TEST is an ordinary entry; nothing in this class sets it apart from the other
        /// notification types.
        /// </summary>
        public const string TEST = "TEST";
    }
}
