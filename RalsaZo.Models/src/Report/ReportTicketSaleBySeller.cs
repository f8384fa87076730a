/*
 * One report row: seller, client and type text, decimal quantity and total, and an integer sale
 * count.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportTicketSaleBySeller
    {
        public String Seller { get; set; }
        public String Client { get; set; }
        public String Type { get; set; }
        public Decimal Quantity { get; set; }
        public Decimal Total { get; set; }
        public int QuantitySale { get; set; }
    }
}
