/*
 * Mutable record with no logic linking a Bacth value and an Amount to InvoiceID and InvoiceItemID.
 */
using System;

namespace RalsaZo.Models.Fiscal
{
    public class InvoiceItemBatchInfo
    {
        public int InvoiceItemBatchInfoID { get; set; }
        public int InvoiceID { get; set; }
        public int InvoiceItemID { get; set; }
        public string Bacth { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Both dates are non-nullable and hold DateTime.MinValue until assigned, whereas
        /// AgregationCode is nullable.
        /// </summary>
        public DateTime ManufactureDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public int? AgregationCode { get; set; }
        public int TempID { get; set; }
    }
}
