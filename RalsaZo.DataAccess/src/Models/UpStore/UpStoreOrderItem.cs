/*
 * One order line with its product as both an object and a ProductID, decimal quantity, unit and
 * total values, and a string OrderItemID.
 */
namespace RalsaZo.Models.UpStore
{
    public class UpStoreOrderItem
    {
        public UpStoreProduct Product { get; set; }
        public int ProductID { get; set; }
        public decimal Quantity { get; set; }
        public decimal TotalValue { get; set; }
        public decimal UnitValue { get; set; }
        public string Volumes { get; set; }
        public string OrderItemID { get; set; }
    }
}
