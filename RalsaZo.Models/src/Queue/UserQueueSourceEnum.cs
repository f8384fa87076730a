/*
 * Sources of user queue entries, each with an explicit value from 1 to 35 and no gaps, so
 * reordering lines keeps every value, while 0 names no member.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Queue
{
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
        PickingOrder = 12,
        B2cSendItem = 13,
        B2cSendItemPrice = 14,
        CancelOrder = 15,
        Invoice = 16,
        Item = 17,
        ItemGrid = 18,
        ItemServiceB2cMage = 19,
        ItemServiceB2cPrice = 20,
        Price = 21,
        Product = 22,
        ProductImport = 23,
        Queue = 24,
        Ready = 25,
        SaleInvoice = 26,
        SaleOrder_B2C_PickupOrder = 27,
        SaleOrder_Carrier_PickupOrder = 28,
        Stock = 29,
        StockQueryQuantity = 30,
        StockQueryQuantityGrid = 31,
        SubProduct = 32,
        OrderCancel = 33,
        OrderDelivery = 34,
        /// <summary>
        /// The highest value in use is 35, so a new member must take 36 or more to avoid colliding
        /// with an existing one.
        /// </summary>
        OrderInvoice = 35,
    }
}
