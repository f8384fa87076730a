/*
 * Merchant account, batch and product enums, numbered implicitly by position from 0; a member's
 * number shifts if one is inserted above it.
 */
namespace RalsaZo.Models.Partners.Google.Merchant
{
    public enum GoogleMerchantAccountSiteType
    {
        UNKNOWN,
        LOJAVIRTUAL,
        EXTERNAL
    }

    public enum GoogleMerchantAccountType
    {
        UNKNOWN,
        AGGREGATE,
        EXTERNAL
    }

    public enum GoogleMerchantBatchMethod
    {
        UNKNOWN,
        INSERT,
        GET,
        DELETE
    }

    public enum GoogleMerchantProductAvailability
    {
        /// <summary>
        /// IN_STOCK is 0, so an unset availability reads as in stock; this enum has no UNKNOWN
        /// member.
        /// </summary>
        IN_STOCK,
        OUT_OF_STOCK,
        PREORDER
    }

    public enum GoogleMerchantProductStatuses
    {
        UNKNOWN,
        NOT_SENT,
        AWAITING_RECEIVE,
        PENDING,
        ACTIVE,
        EXPIRING,
        DISAPPROVED
    }
}
