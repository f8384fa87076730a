/*
 * One payable report row. Nothing here derives Balance from Total and Paid, and LastPaymentDate is
 * null when no payment date is set.
 */
using System;

namespace RalsaZo.Models.Report
{
    public class ReportFinancialPayable
    {
        public string ContableAccount { get; set; }
        public string Description { get; set; }
        public string Supplier { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime? LastPaymentDate { get; set; }
        public decimal Total { get; set; }
        public decimal Paid { get; set; }
        public decimal Balance { get; set; }
    }
}
