/*
 * Links one sale order into a picking order and carries what picking uses for it: client,
 * platform, carrier, dates, invoice and label HTML, availability, an invoice issue message and the
 * item lines.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sale
{
    public class PickingOrderSaleOrder
    {
        public int PickingOrderSaleOrderId { get; set; }

        public int PickingOrderId { get; set; }

        public int SaleOrderId { get; set; }

        /// <summary>
        /// Nullable, so an order without a B2c counterpart leaves it null.
        /// </summary>
        public int? B2cSaleOrderId { get; set; }

        public string ClientName { get; set; }

        public string Platform { get; set; }

        public string CarrierName { get; set; }

        public DateTime IssueDate { get; set; }

        public DateTime BillingDate { get; set; }

        public DateTime DeliveryDate { get; set; }

        /// <summary>
        /// InvoiceHtml and DeliveryAddressLabelHtml hold ready markup as strings.
        /// </summary>
        public string InvoiceHtml { get; set; }

        public string DeliveryAddressLabelHtml { get; set; }

        public DateTime? ProcessingDate { get; set; }

        public bool IsAvailable { get; set; }

        public string InvoiceIssueMessage { get; set; }

        public List<PickingOrderItem> PickingOrderItemList { get; set; }
    }
}
