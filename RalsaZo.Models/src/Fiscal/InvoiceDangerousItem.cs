/*
 * Plain mutable data holder with an int key, a string and three nullable numbers that stay null
 * until set.
 */
namespace RalsaZo.Models.Fiscal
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
