/*
 * Groups the dashboard chart series into one object with no logic or shared state. Each property
 * is a reference type set on its own, so any series that was not assigned stays null.
 */
using System.Collections.Generic;
using RalsaZo.Models.Report;
using RalsaZo.Models.Stock;

namespace RalsaZo.Models.General.Dashboard
{
    /// <summary>
    /// Series of the home dashboard charts, cached as one object per install.
    /// </summary>
    public class Chart
    {
        public List<ReportSalesByPeriod> ReportSalesByPeriods { get; set; }
        public List<ReportSalesByPeriod> ReportSalesFullPeriod { get; set; }
        public List<PaymentTypesByDateList> PaymentTypesByDateList { get; set; }
        /// <summary>
        /// A single object, unlike the list-valued series around it.
        /// </summary>
        public CashFlowChart CashFlowChart { get; set; }
        public List<SoldItens> SoldItens { get; set; }
        public List<ReportSummarizedSalesData> ReportSummarizedSalesDatas { get; set; }
        public List<SotckMovementItemSummary> StockMovementItemSummary { get; set; }
        public List<WeekChartData> WeekChartData { get; set; }
    }
}
