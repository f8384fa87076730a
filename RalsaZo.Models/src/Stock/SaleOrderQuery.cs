/*
 * Holds a sale order summary: the client name, delivery date, product lines and an invoice issue
 * summary.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Stock
{
    public class SaleOrderQuery
    {
        public int SaleOrderQueryID { get; set; }
        public string ClientName { get; set; }
        public System.DateTime DeliveryDate { get; set; }
        public List<SaleOrderQueryProduct> SaleOrderQueryProducts { get; set; }
        public RalsaZo.Models.Fiscal.InvoiceIssueSummary SaleOrderInvoiceIssueSummary { get; set; }
    }
}
