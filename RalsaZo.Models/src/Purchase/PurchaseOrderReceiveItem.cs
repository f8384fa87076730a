/*
 * Records the amount received against one purchase order item and its stock destination.
 * StockPositionID is nullable, so no position reads as null.
 */
using RalsaZo.Models.Stock;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseOrderReceiveItem
    {
        public int PurchaseOrderItemID { get; set; }
        public decimal Amount { get; set; }
        public int? StockPositionID { get; set; }
        public string StockPositionCode { get; set; }

        public PurchaseOrderItem PurchaseOrderItem { get; set; }
        public StockLocation StockLocationSource { get; set; }
    }
}
