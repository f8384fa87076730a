/*
 * A report row holding an order id, a supplier name, two required dates and two decimal totals.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportPurchaseConsigned
    {
        public int OrderId { get; set; }
        public string SupplierName { get; set; }
        public DateTime OrderDate { get; set; }
        public DateTime ConsignmentDate { get; set; }
        public decimal TotalOrdered { get; set; }
        public decimal TotalConsigned { get; set; }
    }
}
