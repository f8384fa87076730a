/*
 * One item row of a pending sale order, keyed back by SaleOrderId, with item text, description and
 * amount.
 */
namespace RalsaZo.Models.Sale
{
    public class PickingOrderPendingSaleOrderItemData
    {
        public int SaleOrderId { get; set; }

        public string Item { get; set; }

        public string ItemDescription { get; set; }

        public decimal ItemAmount { get; set; }
    }
}
