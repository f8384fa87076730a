/*
 * Describes one item of a purchase return. Its values are double rather than decimal, so sums
 * carry binary rounding; for example, 0.1 + 0.2 gives 0.30000000000000004. ItemGridID is nullable
 * while ItemUnitID is not.
 */
namespace RalsaZo.Models.Purchase
{
    public class PurchaseReturnItem
    {
        public int PurchaseReturnItemID { get; set; }

        public int PurchaseReturnID { get; set; }

        public double UnitValue { get; set; }

        public double TotalValue { get; set; }

        public double Amount { get; set; }

        public int ReferenceKey { get; set; }

        public int ItemID { get; set; }

        public string ItemName { get; set; }

        public int? ItemGridID { get; set; }

        public int ItemUnitID { get; set; }

        public bool MovesStock { get; set; }
    }
}
