/*
 * Holds one installment of an invoice, with its description, due date and amount, linked back by
 * InvoiceID.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceDuplicate
    {
        public int InvoiceDuplicateID { get; set; }
        public string Description { get; set; }
        public int InvoiceID { get; set; }
        public DateTime ExpireDate { get; set; }
        public Double Value { get; set; }
    }
}
