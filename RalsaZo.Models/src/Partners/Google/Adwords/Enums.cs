/*
 * Enums for ad campaign, ad group, conversion tracker, keyword, payment and service link settings.
 * Most use implicit numbering from 0, but some pin values, leaving gaps or placing UNKNOWN away
 * from 0.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public enum GoogleAdwordsAdGroupRotationMode
    {
        UNKNOWN,
        OPTIMIZE,
        ROTATE_FOREVER
    }

    public enum GoogleAdwordsAdGroupStatus
    {
        UNKNOWN,
        ENABLED,
        PAUSED,
        REMOVED
    }

    public enum GoogleAdwordsAdGroupType
    {
        UNKNOWN,
        SEARCH_STANDARD,
        DISPLAY_STANDARD,
        SHOPPING_PRODUCT_ADS,
        SHOPPING_SHOWCASE_ADS,
        SEARCH_DYNAMIC_ADS,
        /// <summary>
        /// Pinned to 7 after SEARCH_DYNAMIC_ADS at 5, so 6 is unused here.
        /// </summary>
        SHOPPING_GOAL_OPTIMIZED_ADS = 7
    }

    public enum GoogleAdwordsCampaignBiddingStrategy
    {
        /// <summary>
        /// Starts at 2 and skips 6; UNKNOWN is 11, so the default, 0, is no member.
        /// </summary>
        MANUAL_CPC = 2,
        MANUAL_CPM = 3,
        PAGE_ONE_PROMOTED = 4,
        TARGET_SPEND = 5,
        TARGET_CPA = 7,
        TARGET_ROAS = 8,
        TARGET_OUTRANK_SHARE = 9,
        NONE = 10,
        UNKNOWN = 11,
        MAXIMIZE_CONVERSIONS = 12,
        MAXIMIZE_CONVERSION_VALUE = 13
    }

    public enum GoogleAdwordsCampaignStatus
    {
        UNKNOWN,
        ENABLED,
        PAUSED,
        REMOVED
    }

    public enum GoogleAdwordsCampaignSubType
    {
        UNKNOWN,
        SEARCH_MOBILE_APP,
        DISPLAY_MOBILE_APP,
        SEARCH_EXPRESS,
        DISPLAY_EXPRESS,
        UNIVERSAL_APP_CAMPAIGN,
        /// <summary>
        /// Jumps to 7 after UNIVERSAL_APP_CAMPAIGN at 5; the next two continue as 8 and 9.
        /// </summary>
        DISPLAY_GMAIL_AD = 7,
        DISPLAY_SMART_CAMPAIGN,
        SHOPPING_GOAL_OPTIMIZED_ADS
    }

    public enum GoogleAdwordsCampaignType
    {
        UNKNOWN,
        SEARCH,
        DISPLAY,
        SHOPPING,
        MULTI_CHANNEL
    }

    public enum GoogleAdwordsConversionTrackerCategory
    {
        DEFAULT,
        PAGE_VIEW,
        PURCHASE,
        SIGNUP,
        LEAD,
        REMARKETING
    }

    public enum GoogleAdwordsConversionTrackerStatus
    {
        /// <summary>
        /// ENABLED, being first and 0, is what an unset status holds.
        /// </summary>
        ENABLED,
        DISABLED,
        HIDDEN
    }

    public enum GoogleAdwordsFirstCampaignType
    {
        Ecommerce,
        Other
    }

    public enum GoogleAdwordsKeywordMatchType
    {
        EXACT,
        PHRASE,
        BROAD
    }

    public enum GoogleAdwordsPaymentType
    {
        /// <summary>
        /// Starts at 1, so 0 names no payment type.
        /// </summary>
        Boleto = 1,
        Credito = 2
    }

    public enum GoogleAdwordsServiceLinkStatus
    {
        /// <summary>
        /// ACTIVE is 0, so an unset link status reads as active, not UNKNOWN.
        /// </summary>
        ACTIVE,
        PENDING,
        UNKNOWN
    }

    public enum GoogleAdwordsServiceLinkType
    {
        MERCHANT_CENTER,
        UNKNOWN
    }
}
