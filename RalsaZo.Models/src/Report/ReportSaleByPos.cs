/*
 * Row shape for sales listed by operator, seller, Pos and product. It holds quantity, gross value,
 * discount, item price, total and a separate service total as independent decimals.
 */
namespace RalsaZo.Models.Report
{
    public class ReportSaleByPos
    {
        public string Operator { get; set; }

        public string Seller { get; set; }

        public string Pos { get; set; }

        public string Product { get; set; }

        public decimal Quantity { get; set; }

        public decimal Total { get; set; }

        public decimal GrossValue { get; set; }

        public decimal Discount { get; set; }

        public decimal ItemPrice { get; set; }

        public decimal TotalService { get; set; }
    }//ReportSaleByPos
}//RalsaZo.Models.Report namespace
