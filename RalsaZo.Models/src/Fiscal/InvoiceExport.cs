/*
 * Flat, mutable row with no behavior that holds both StatusID and a Status string, and both
 * ClientID and a Client string; nothing here keeps each pair consistent.
 */
using System;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceExport
    {
        public int InvoiceID { get; set; }
        public long InvoiceNumber { get; set; }
        public string Serie { get; set; }
        public string Status { get; set; }
        public int StatusID { get; set; }
        public int ClientID { get; set; }
        public string Client { get; set; }
        public decimal ValueTotal { get; set; }
        public DateTime IssueDate { get; set; }
        public string Danfe { get; set; }
        public string TransactionNature { get; set; }
        public string CpfCnpj { get; set; }
    }
}
