/*
 * A campaign coupon code. UserID is nullable, so a coupon may name no user.
 */
namespace RalsaZo.Models.Catalog
{
    public class DiscountCampaignCoupon
    {
        public string Code { get; set; }
        public int DiscountCampaignCouponID { get; set; }
        public int? UserID { get; set; }
        public string UserName { get; set; }
    }
}
