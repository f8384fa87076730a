/*
 * Invoice details attached to a stock movement: nullable number and ID, series, model, issue date,
 * issued and canceled flags, and an other-expense amount.
 */
using System;

namespace RalsaZo.Models.Stock
{
    public class StockMovementInvoice
    {
        public int? InvoiceNumber { get; set; }

        public int? InvoiceID { get; set; }

        public string InvoiceSerie { get; set; }
        
        public int InvoiceModel { get; set; }

        public DateTime? IssueDate { get; set; }

        public bool Issued { get; set; }

        public bool Canceled { get; set; }

        public decimal OtherExpense { get; set; }
    }
}
