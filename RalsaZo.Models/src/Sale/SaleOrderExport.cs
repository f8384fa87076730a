/*
 * Flat sale order row for export, with origin and status each as enum or ID plus text, delivery
 * and payment status text, client, document, total, invoice fields, and payment method and value.
 */
using System;

namespace RalsaZo.Models.Sale
{
    public class SaleOrderExport
    {

        public int SaleOrderID { get; set; }

        public SaleOrderOriginEnum SaleOriginID { get; set; }

        public string SaleOrigin { get; set; }

        public int SaleOrderStatusID { get; set; }

        public string SaleOrderStatus { get; set; }

        public string DeliveryStatus { get; set; }

        public string PaymentStatus { get; set; }

        public int ClientID { get; set; }

        public string Client { get; set; }

        public string DocumentNumber { get; set; }

        public decimal ValueTotal { get; set; }

        public string Invoice { get; set; }

        public string InvoiceSerie { get; set; }

        public string DANFE { get; set; }

        public string PaymentMethod { get; set; }

        public decimal PaymentValue { get; set; }

        /// <summary>
        /// RowNumber is a long with no logic here, so its value comes from whoever fills the row.
        /// </summary>
        public long RowNumber { get; set; }

        public DateTime IssueDate { get; set; }

        /// <summary>
        /// BillingDate and DeliveryDate are non-nullable here, unlike on SaleOrder, so an order
        /// without them shows DateTime.MinValue.
        /// </summary>
        public DateTime BillingDate { get; set; }

        public DateTime DeliveryDate { get; set; }
    }
    
}
