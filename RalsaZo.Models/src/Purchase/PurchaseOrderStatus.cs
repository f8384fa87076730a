/*
 * Holds one purchase order status as an ID and name pair.
 */
namespace RalsaZo.Models.Purchase
{
    public class PurchaseOrderStatus
    {
        public int PurchaseOrderStatusID { get; set; }
        public string Name { get; set; }
    }
}
