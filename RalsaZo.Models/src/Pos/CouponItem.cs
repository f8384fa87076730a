/*
 * Holds one line of a point-of-sale coupon, carrying catalog links, quantities, prices, discounts,
 * stock flags and fiscal data as plain settable properties. Lines can nest through parent
 * identifiers and a child list, and the single method picks which grid identifier applies. The
 * ItemUnit alias binds the ItemUnit property to the fiscal model type, not a catalog type.
 */
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using RalsaZo.Models.Catalog;
using System.Collections.Generic;

namespace RalsaZo.Models.Pos
{
    public class CouponItem
    {
        public int CouponItemID { get; set; }
        public int CouponID { get; set; }
        public string OfflineID { get; set; }
        public int ItemID { get; set; }
        public int ItemGridID { get; set; }
        public int GridID { get; set; }
        public int ItemUnitID { get; set; }
        public string MeasureUnit { get; set; }
        public decimal Amount { get; set; }
        public decimal Value { get; set; }
        public decimal UnitValue { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountPercentage { get; set; }
        public decimal Total { get; set; }
        public decimal Cost { get; set; }
        public decimal Returned { get; set; }
        public bool InStock { get; set; }
        public bool MovesStock { get; set; }
        public string ECFCode { get; set; }
        public int ECFNumber { get; set; }
        public bool IsCourtesy { get; set; }
        public bool IsTip { get; set; }
        /// <summary>
        /// Both a numeric and an offline parent identifier exist, so a child line can point at its
        /// parent either way; null or empty means no parent.
        /// </summary>
        public int? ParentID { get; set; }
        public string ParentOfflineID { get; set; }
        public int? PreSaleID { get; set; }

        public Item Item { get; set; }

        public ItemGrid ItemGrid { get; set; }

        public ItemGrid Grid { get; set; }

        public ItemUnit ItemUnit { get; set; }
        public List<CouponItem> ChildrenCouponItems { get; set; }

        public IList<CouponItemEvent> ItemEvent { get; set; }
        public bool in_canceled { get; set; }
        /// <summary>
        /// Prefers ItemGridID and falls back to GridID only when it is zero; for example ItemGridID
        /// 0 with GridID 7 gives 7, and both zero gives 0.
        /// </summary>
        public int GetItemGridID()
        {
            if (this.ItemGridID != 0) return ItemGridID;

            return this.GridID;

        }
    }

    
}
