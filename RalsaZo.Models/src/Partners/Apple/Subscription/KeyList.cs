/*
 * Plain property classes for subscription webhook and receipt data: the webhook request, its
 * notification, the notification data, renewal and transaction records, a receipt verification
 * request and a pending renewal entry. None of them carries JSON attributes, so Newtonsoft maps
 * each property by its name as written, which is camel case for most classes and snake case for
 * Pending_Renewal_Info. Signed payloads are kept as raw strings and are not decoded here.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace RalsaZo.Models.Partners.Apple.Subscription
{
    public class KeyList
    {
        public Key[] keys { get; set; }

    }

    public class WebHookRequest
    {
        public string signedPayload { get; set; }
        public string firstSendAttemptResult { get; set; }
    }

    public class DeveloperNotification
    {
        public string notificationType { get; set; }
        public string subtype { get; set; }
        /// <summary>
        /// data is a string, not a DeveloperNotificationData object, so it must be parsed
        /// separately before its fields can be read.
        /// </summary>
        public string data { get; set; }
        public string summary { get; set; }
    }

    public class DeveloperNotificationData
    {
        public long appAppleId { get; set; }
        public string bundleId { get; set; }
        public string environment { get; set; }
        public string bundleVersion { get; set; }
        public string signedRenewalInfo { get; set; }
        public string signedTransactionInfo { get; set; }
    }

    public class JWSRenewalInfo
    {
        public string autoRenewProductId { get; set; }
        public int autoRenewStatus { get; set; }
        public string environment { get; set; }
        public ExpirationIntent expirationIntent { get; set; }
        public string signedTransactionInfo { get; set; }
        /// <summary>
        /// Date fields are non-nullable longs, so a date absent from the JSON reads as 0 rather
        /// than null.
        /// </summary>
        public long gracePeriodExpiresDate { get; set; }
        public bool isInBillingRetryPeriod { get; set; }
        public string offerIdentifier { get; set; }
        public OfferType offerType { get; set; }
        public string originalTransactionId { get; set; }
        public PriceIncreaseStatus priceIncreaseStatus { get; set; }
        public string productId { get; set; }
        public long recentSubscriptionStartDate { get; set; }
        public long signedDate { get; set; }
    }

    public class JWSTransaction
    {
        public string appAccountToken { get; set; }
        public string bundleId { get; set; }
        public string environment { get; set; }
        public long expiresDate { get; set; }
        public string inAppOwnershipType { get; set; }
        public bool isUpgraded { get; set; }
        public string offerIdentifier { get; set; }
        public OfferType offerType { get; set; }
        public long originalPurchaseDate { get; set; }
        public string originalTransactionId { get; set; }
        public string productId { get; set; }
        public long purchaseDate { get; set; }
        public int quantity { get; set; }
        /// <summary>
        /// revocationDate is 0 when the JSON omits it, since a long cannot hold null.
        /// </summary>
        public long revocationDate { get; set; }
        public long signedDate { get; set; }
        public string subscriptionGroupIdentifier { get; set; }
        public string transactionId { get; set; }
        public string type { get; set; }
        public string webOrderLineItemId { get; set; }
    }

    public class VerifyReceiptRequest
    {
        public string receiptdata { get; set; }

        public string password { get; set; }
    
    }
    public class Pending_Renewal_Info
    {
        public string auto_renew_product_id { get; set; }
        public string product_id { get; set; }
        public string original_transaction_id { get; set; }
        /// <summary>
        /// auto_renew_status is a string here, while JWSRenewalInfo.autoRenewStatus is an int.
        /// </summary>
        public string auto_renew_status { get; set; }
    }
}
