/*
 * Links an item to a supplier and keeps the supplier's own code for it beside the item code.
 */
namespace RalsaZo.Models.Purchase
{
    public class SupplierItem
    {
        public int SupplierItemID { get; set; }
        public int SupplierID { get; set; }
        public int ItemID { get; set; }
        public string SupplierItemCode { get; set; }
        public string ItemCode { get; set; }
    }
}
