/*
 * Groups one order's supplier, seller name, partner transaction ID, total, invoice, date and item
 * list with a mapped flag; none is checked against another.
 */
using RalsaZo.Models.Person;
using System.Collections.Generic;

namespace RalsaZo.Models.Purchase
{
    public class ExternalPurchaseOrderSummary
    {
        public Supplier Supplier { get; set; }

        public string SellerName { get; set; }

        public int PartnerTransactionId { get; set; }

        public bool IsMapped { get; set; }

        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Starts as null, not an empty list, until assigned.
        /// </summary>
        public List<ExternalItem> Items { get; set; }

        public ExternalInvoice Invoice { get; set; }

        public System.DateTime PurchaseDate { get; set; }
    }
}
