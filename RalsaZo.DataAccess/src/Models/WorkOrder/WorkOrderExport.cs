/*
 * Holds one flat row of a work-order export. Each row has its order ID, a row number, status and
 * payment texts, the client, a document number, three dates, a total, invoice number and series,
 * DANFE, and payment method and value. The three dates are non-nullable, so an unset one holds
 * DateTime.MinValue.
 */
using System;

namespace RalsaZo.Models.WorkOrder
{
    public class WorkOrderExport
    {
        public int WorkOrderID { get; set; }
        public int RowNumber { get; set; }
        public string WorkOrderStatus { get; set; }
        public string PaymentStatus { get; set; }
        public string Client { get; set; }
        public string DocumentNumber { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime BillingDate { get; set; }
        public DateTime DoneDate { get; set; }
        public decimal ValueTotal { get; set; }
        public string Invoice { get; set; }
        public string InvoiceSerie { get; set; }
        public string DANFE { get; set; }
        public string PaymentMethod { get; set; }
        public decimal PaymentValue { get; set; }
    }
}
