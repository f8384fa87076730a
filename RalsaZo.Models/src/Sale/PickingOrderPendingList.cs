/*
 * A plain data holder pairing a batch id and two flags with three lists of related pending ids,
 * item data and sale-order data.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sale
{
    public class PickingOrderPendingList
    {
        /// <summary>
        /// SaleOrderVisible starts true, while Checked starts false and the lists start null until
        /// a caller assigns them.
        /// </summary>
        public PickingOrderPendingList() {
            SaleOrderVisible = true;
        }

        public Int32 BatchId { get; set; }
        public bool Checked { get; set; }
        public bool SaleOrderVisible { get; set; }
        public List<PickingOrderPendingIdList> PickingOrderPendingIdList { get; set; }
        public List<PickingOrderPendingItemData> PickingOrderPendingItemData { get; set; }
        public List<PickingOrderPendingSaleOrderData> PickingOrderPendingSaleOrderData { get; set; }
    }
}
