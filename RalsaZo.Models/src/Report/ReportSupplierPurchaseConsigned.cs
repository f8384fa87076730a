/*
 * Wraps a single Supplier, null until assigned, as a report row.
 */
namespace RalsaZo.Models.Report
{
    public class ReportSupplierPurchaseConsigned
    {
        public Models.Person.Supplier Supplier { get; set; }
    }
}
