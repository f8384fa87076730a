/*
 * Carries up-sell data: value, installment and card flag, with store, product and coupon
 * identifiers.
 */
namespace RalsaZo.Models.Advertising
{
    public class UpSellData
    {
        public int InstallId { get; set; }
        public decimal Value { get; set; }
        public decimal Installment { get; set; }
        public bool IsCard { get; set; }
        public int UpStoreId { get; set; }
        public int ProductId { get; set; }
        public int CouponId { get; set; }
        public string Coupon { get; set; }
    }
}
