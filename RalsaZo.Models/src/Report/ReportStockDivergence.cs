/*
 * Row shape comparing a recorded amount with a current amount per product and stock location over
 * a date range. It also carries a difference, a unit price, and positive and negative balances.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportStockDivergence
    {
        public string Product { get; set; }
        public decimal Amount { get; set; }
        public decimal CurrentAmount { get; set; }
        public decimal Difference { get; set; }
        public decimal PriceUnit { get; set; }
        public decimal PositiveBalance { get; set; }
        public decimal NegativeBalance { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string StockLocation { get; set; }
    }
}
