/*
 * Request and response shapes for acting on OpenDelivery orders: a confirmation carrying a reason,
 * a time and an external code, a picked-items report giving each item's ordered and picked
 * quantities, and a cancellation request that can name out-of-stock and invalid items.
 */
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    [IgnoreAngularGenerator]
    public class OrderConfirm
    {
        public string reason { get; set; }
        public DateTime createdAt { get; set; }
        public string orderExternalCode { get; set; }
    }

    [IgnoreAngularGenerator]
    public class OrderPickedOutItems
    {
        public string id { get; set; }
        public List<PickedItem> items { get; set; }
    }

    [IgnoreAngularGenerator]
    public class PickedItem
    {
        public string id { get; set; }
        public string productId { get; set; }
        public string externalCode { get; set; }
        public string ean { get; set; }
        /// <summary>
        /// Both quantities are decimal, so fractional amounts such as 1.5 are kept exactly.
        /// </summary>
        public decimal quantity { get; set; }
        public decimal pickedQuantity { get; set; }

        /// <summary>
        /// fennovioItemId is stored as the external code.
        /// </summary>
        public PickedItem(string id, string mmcProductId, string fennovioItemId, string ean, decimal quantity, decimal pickedQuantity)
        {
            // PickedItem has only this constructor, so every instance is built with all six values
            // at once.
            this.id = id;
            this.productId = mmcProductId;
            // externalCode gets the item id passed in.
            this.externalCode = fennovioItemId;
            this.ean = ean;
            this.quantity = quantity;
            this.pickedQuantity = pickedQuantity;
        }
    }

    public class CancelationRequest
    {
        public string reason { get; set; }
        public string code { get; set; }
        public string mode { get; set; }
        /// <summary>
        /// Both item lists are arrays that stay null when a payload leaves them out.
        /// </summary>
        public string[] outOfStockItems { get; set; }
        public string[] invalidItems { get; set; }
    }
}
