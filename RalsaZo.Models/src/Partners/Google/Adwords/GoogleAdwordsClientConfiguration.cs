/*
 * Holds a client's account, a draft campaign and a nullable coupon opt-in, so an unset answer
 * differs from false.
 */
namespace RalsaZo.Models.Partners.Google.Adwords
{
    public class GoogleAdwordsClientConfiguration
    {
        public GoogleAdwordsAccount Account { get; set; }
        public GoogleAdwordsCampaign CampaignDraft { get; set; }
        public bool? CouponOptIn { get; set; }
    }
}
