/*
 * Records the return and exchange amounts for one purchase order item. ReturnDate is a string, not
 * a DateTime, so the caller decides its format.
 */
namespace RalsaZo.Models.Purchase
{
    public class PurchaseOrderReturnItem
    {
        public int PurchaseOrderItemID { get; set; }
        public decimal ReturnAmount { get; set; }
        public decimal ExchangeAmount { get; set; }

        public PurchaseOrderItem PurchaseOrderItem { get; set; }
        public string ReturnDate { get; set; }
        public decimal ReturnValue { get; set; }
    }
}
