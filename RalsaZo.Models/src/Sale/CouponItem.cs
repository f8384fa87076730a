/*
 * One line of a coupon, with keys to the coupon, item, grid and unit, the loaded catalog objects,
 * and quantity, price, discount, total and cost values.
 */
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Sale
{
    public class CouponItem
    {
        public int CouponItemID { get; set; }

        public int CouponID { get; set; }

        public int OmegaID { get; set; }

        public int ItemID { get; set; }

        public int ItemGridID { get; set; }

        public int ItemUnitID { get; set; }

        public Item Item { get; set; }

        public ItemGrid ItemGrid { get; set; }

        /// <summary>
        /// This ItemUnit is the fiscal type chosen by the alias at the top, not a Catalog type.
        /// </summary>
        public ItemUnit ItemUnit { get; set; }

        public string Code { get; set; }

        public decimal Quantity { get; set; }

        public decimal UnitValue { get; set; }

        public decimal DiscountValue { get; set; }

        public decimal DiscountPercentage { get; set; }

        /// <summary>
        /// TotalValue is stored, not computed from Quantity, UnitValue and the discounts.
        /// </summary>
        public decimal TotalValue { get; set; }

        public decimal CostValue { get; set; }
    }
}
