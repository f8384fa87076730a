/*
 * A pending delivery row. SaleBalance is not computed from SaleQuantity and SaleReceived here; all
 * three values are set by whoever fills the row.
 */
using System;

namespace RalsaZo.Models.Stock
{
    public class PendingDelivery
    {
        public int SaleOrderID { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime DeliveryDate { get; set; }
        public string ClientName { get; set; }
        public string ItemName { get; set; }
        public decimal SaleQuantity { get; set; }
        public decimal SaleReceived { get; set; }
        public decimal SaleBalance { get; set; }
    }
}
