using RalsaZo.Models.Common;

namespace RalsaZo.Models.Queue
{
    /// <summary>
    /// Values are explicit 1 to 12, so members can be reordered but numbers must stay.
    /// </summary>
    public enum UserQueueSourceEnum
    {
        ItemSend = 1,
        ItemStockSend = 2,
        ItemGridStockSend = 3,
        OrderStatus = 4,
        InvoiceIssuer = 5,
        SaleOrderInvoiceSend = 6,
        OrderTrackingService = 7,
        SaleOrderCancelSend = 8,
        ItemGet = 9,
        ItemPriceSend = 10,
        SaleOrderDeliverySend = 11,
        PickingOrder = 12
    }
}
