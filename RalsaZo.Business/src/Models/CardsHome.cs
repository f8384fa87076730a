using System.Collections.Generic;
using RalsaZo.Models.Report;

namespace RalsaZo.Models.General.Dashboard
{
    /// <summary>
    /// Cards of the home dashboard: past sales and the stock, financial and sales summaries.
    /// </summary>
    public class CardsHome
    {
        public List<ReportSalesByPeriod> SalesByPeriods { get; set; }
        public StockCard StockCard { get; set; }
        public FinancialCard FinancialCard { get; set; }
        public SalesCard SalesCard { get; set; }
    }
}
