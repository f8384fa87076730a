/*
 * Row shape for sales totals per product, category, subcategory and seller, with price, cost and
 * margin figures side by side. None of them is derived here, so whoever fills the row keeps them
 * consistent.
 */
namespace RalsaZo.Models.Report
{
    public class ReportSaleByTotal
    {
        public string Product { get; set; }

        public string Category { get; set; }

        public string SubCategory { get; set; }

        public decimal Quantity { get; set; }

        public decimal AveragePrice { get; set; }

        public decimal TotalPrice { get; set; }

        public decimal SubTotal { get; set; }

        public decimal AverageCost { get; set; }

        public decimal TotalCost { get; set; }

        public decimal ProfitMargin { get; set; }

        public decimal Profitability { get; set; }

        public string Seller { get; set; }
    }//ReportSaleByTotal
}//RalsaZo.Models.Report namespace
