/*
 * A pending sale order row with dates, client, platform, carrier, a Checked flag and its item
 * rows.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sale
{
    public class PickingOrderPendingSaleOrderData
    {
        public int SaleOrderId { get; set; }

        public bool Checked { get; set; }

        public DateTime IssueDate { get; set; }

        public DateTime BillingDate { get; set; }

        public DateTime DeliveryDate { get; set; }

        public string ClientName { get; set; }

        public string Platform { get; set; }

        public string CarrierName { get; set; }

        /// <summary>
        /// Each row in this list also carries its own SaleOrderId field.
        /// </summary>
        public List<PickingOrderPendingSaleOrderItemData> SaleOrderItemList { get; set; }
    }
}
