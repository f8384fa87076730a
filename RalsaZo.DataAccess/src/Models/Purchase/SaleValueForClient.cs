/*
 * Holds per-item sale, wholesale and fragmentation prices, each with and without discount. Only
 * the fragmentation pair is nullable and can be absent.
 */
namespace RalsaZo.Models.Purchase
{
    public class SaleValueForClient
    {
        public int ItemID { get; set; }
        public decimal SaleValue { get; set; }
        public decimal WholesaleValue { get; set; }
        public decimal? FragmentationValue { get; set; }
        public decimal SaleValueWithoutDiscount { get; set; }
        public decimal WholeSaleValueWithoutDiscount { get; set; }
        public decimal? FragmentationValueWithoutDiscount { get; set; }
    }
}
