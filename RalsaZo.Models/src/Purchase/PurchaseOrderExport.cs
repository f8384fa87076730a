/*
 * Holds one purchase order as plain settable properties with no logic, mixing order, status,
 * supplier, payment, invoice and quantity fields so that a single object describes a whole
 * exported row.
 */
using System;

namespace RalsaZo.Models.Purchase
{
    /// <summary>
    /// Flat row for exporting orders. RowNumber carries the row position for paging.
    /// </summary>
    public class PurchaseOrderExport
    {
        public int PurchaseOrderID { get; set; }
        public int PurchaseOrderStatusID { get; set; }

        public decimal ValueTotal { get; set; }

        public string PurchaseOrderStatus { get; set; }
        public string DeliveryStatus { get; set; }
        public string PaymentStatus { get; set; }

        public int SupplierID { get; set; }

        public string Supplier { get; set; }

        public string DocumentNumber { get; set; }

        public string PaymentMethod { get; set; }

        public decimal PaymentValue { get; set; }

        public string Invoice { get; set; }

        public string InvoiceSerie { get; set; }

        public string DANFE { get; set; }

        public long RowNumber { get; set; }

        /// <summary>
        /// The issue, billing and delivery dates are nullable, so a row can carry any of them as
        /// empty.
        /// </summary>
        public DateTime? IssueDate { get; set; }

        public DateTime? BillingDate { get; set; }

        public DateTime? DeliveryDate { get; set; }

        /// <summary>
        /// ItemsToReceive, OrderBalance and ReturnedItems are decimals, so these quantities may be
        /// fractional.
        /// </summary>
        public decimal ItemsToReceive { get; set; }

        public decimal OrderBalance { get; set; }

        public decimal ReturnedItems { get; set; }
    }
}
