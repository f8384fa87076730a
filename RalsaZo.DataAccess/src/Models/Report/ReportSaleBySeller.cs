/*
 * A report row pairing a seller and a product with decimal quantity, total and commission.
 */
namespace RalsaZo.Models.Report
{
    public class ReportSaleBySeller
    {
        public string Seller { get; set; }
        public string Product { get; set; }
        public decimal Quantity { get; set; }
        public decimal Total { get; set; }
        public decimal Commission { get; set; }
    }
}
