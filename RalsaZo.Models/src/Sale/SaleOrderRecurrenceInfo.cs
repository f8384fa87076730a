/*
 * One occurrence of a recurring sale order, with its number, date, status and an optional
 * InvoiceID.
 */
using System;

namespace RalsaZo.Models.Sale
{
    public class SaleOrderRecurrenceInfo
    {
        public int SaleOrderID { get; set; }
        public int RecurrenceNumber { get; set; }
        public DateTime Date { get; set; }
        public SaleOrderStatusEnum Status { get; set; }
        public int? InvoiceID { get; set; }
    }
}
