/*
 * Holds just a purchase order's ID and creation date.
 */
using System;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseOrderSummary
    {
        public int PurchaseOrderID { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
