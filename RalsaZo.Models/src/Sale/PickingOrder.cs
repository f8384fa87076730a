using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sale
{
    /// <summary>
    /// Warehouse picking batch that groups sale orders and the items to pick for them.
    /// </summary>
    public class PickingOrder
    {
        public int PickingOrderId { get; set; }
        
        public bool Checked { get; set; }

        public DateTime? CreationDate { get; set; }

        public DateTime? PickingDate { get; set; }

        /// <summary>
        /// Stage dates stay null until the picking order reaches that stage.
        /// </summary>
        public DateTime? CheckpointDate { get; set; }

        public DateTime? CompletedDate { get; set; }

        public DateTime? PrintingDate { get; set; }

        public PickingOrderStatusEnum PickingOrderStatusId { get; set; }

        /// <summary>
        /// Links to the sale orders in this batch; each link can also carry its own item list.
        /// </summary>
        public List<PickingOrderSaleOrder> PickingOrderSaleOrderList { get; set; }

        /// <summary>
        /// Esta lista contem os agrupamentos de orders
        /// OBSERVAÇÃO: Se for agrupadas, pode haver mais de um pickingItem (agrupado por itemId) na mesma saleOrder, 
        /// se não for Agrupada há um pickingItem para cada saleOrder.
        /// </summary>        
        public List<PickingOrderItem> PickingOrderItemList { get; set; }

    }
}
