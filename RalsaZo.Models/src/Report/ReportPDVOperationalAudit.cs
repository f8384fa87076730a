/*
 * Row shape for an operational audit listing: order date, operator, reason and product, with
 * decimal quantity, total and item price, and no logic of its own.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportPDVOperationalAudit
    {
        public DateTime OrderDate { get; set; }

        public string Operator { get; set; }

        public string Reason { get; set; }

        public string Product { get; set; }

        public decimal Quantity { get; set; }

        public decimal Total { get; set; }

        public decimal ItemPrice { get; set; }
    }//ReportPDVOperationalAudit
}//RalsaZo.Models.Report namespace
