/*
 * Pairs a sale order with its installation as one recurrence job entry.
 */
namespace RalsaZo.Models.Sale
{
    public class SaleOrderRecurrenceJobItem
    {
        public int SaleOrderID { get; set; }
        public int InstallID { get; set; }
    }
}
