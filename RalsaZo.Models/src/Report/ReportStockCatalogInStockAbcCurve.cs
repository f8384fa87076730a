/*
 * Row shape grouping stocked products by value: double current stock, decimal cost, value and
 * proportion, and a string group label.
 */
namespace RalsaZo.Models.Report
{
    public class ReportStockCatalogInStockAbcCurve
    {
        public string Product { get; set; }

        public double CurrentStock { get; set; }

        public decimal StockCost { get; set; }

        public decimal StockValue { get; set; }

        public decimal StockProportion { get; set; }

        public string Group { get; set; }
    }//ReportStockCatalogInStockAbcCurve
}//RalsaZo.Models.Report namespace
