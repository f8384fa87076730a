/*
 * One item line in a picking order, tied to its picking order, sale order and item by ID, with
 * requested and picked amounts and the stock places it draws from.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sale
{
    public class PickingOrderItem
    {
        public int PickingOrderItemId { get; set; }

        public int PickingOrderId { get; set; }

        public int SaleOrderId { get; set; }

        public int ItemId { get; set; }

        /// <summary>
        /// Nullable, unlike the int ItemGridID on CouponItem, so an item without a grid leaves it
        /// null.
        /// </summary>
        public int? ItemGridId { get; set; }

        public string ItemData { get; set; }

        public Decimal ItemAmountRequested { get; set; }
        
        public DateTime? PickedDate { get; set; }

        public Decimal ItemAmountPicked { get; set; }

        public int? UserId { get; set; }

        public List<PickingOrderItemStock> PickingOrderItemStockList { get; set; }

    }
}
