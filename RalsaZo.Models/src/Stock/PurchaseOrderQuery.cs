/*
 * Holds a purchase order summary: the supplier name, issue and delivery dates, and its product
 * lines.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Stock
{
    public class PurchaseOrderQuery
    {
        public int PurchaseOrderQueryID { get; set; }
        public string SupplierName { get; set; }
        public System.DateTime IssueDate { get; set; }
        public System.DateTime DeliveryDate { get; set; }
        public List<PurchaseOrderQueryProduct> PurchaseOrderQueryProducts { get; set; }
    }
}
