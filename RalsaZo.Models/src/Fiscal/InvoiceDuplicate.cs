/*
 * Plain data holder with no logic; ExpireDate is non-nullable, so when unset it holds
 * DateTime.MinValue rather than null.
 */
using System;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceDuplicate
    {
        public int InvoiceDuplicateID { get; set; }
        public string Description { get; set; }
        public int InvoiceID { get; set; }
        public DateTime ExpireDate { get; set; }
        public double Value { get; set; }
    }
}
