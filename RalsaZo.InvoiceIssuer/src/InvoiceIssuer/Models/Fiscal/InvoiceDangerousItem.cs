/*
 * Describes one dangerous-goods entry listed under a carrier, with its ONU number, volume count,
 * quantity and unit reference.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceDangerousItem
    {
        public int InvoiceDangerousItemsID { get; set; }
        public string ONUNumber { get; set; }
        public int? DangerousArticlesVolNumber { get; set; }
        public double? DangerousArticlesQuantity { get; set; }
        public int? MeasurementUnitID { get; set; }
    }
}
