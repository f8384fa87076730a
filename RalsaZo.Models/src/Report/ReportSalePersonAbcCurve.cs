/*
 * Row shape ranking clients by sales total, with a proportion, a string group label and the last
 * sale date.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportSalePersonAbcCurve
    {
        public string Client { get; set; }

        public DateTime LastSaleDate { get; set; }

        public decimal TotalSales { get; set; }

        public decimal SalesProportion { get; set; }

        public string Group { get; set; }
    }//ReportSalePersonAbcCurve
}//RalsaZo.Models.Report namespace
