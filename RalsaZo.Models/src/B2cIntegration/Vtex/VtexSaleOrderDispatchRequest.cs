/*
 * Small request and response shapes for order dispatch, invoice, tracking and cancel steps.
 * Responses share date, orderId and receipt from VtexSaleOrderInvoiceResponse. The dispatch
 * response adds marketplaceOrderId, and the cancel response inherits it. The tracking request
 * keeps deliveredDate as a string rather than a DateTime, and invoice item price and quantity are
 * ints.
 */
using System;

namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSaleOrderDispatchRequest
    {
        public string marketplaceOrderId { get; set; }
    }

    public class VtexSaleOrderDispatchResponse : VtexSaleOrderInvoiceResponse
    {
        public string marketplaceOrderId { get; set; }
    }

    public class VtexSaleOrderInvoiceResponse
    {
        public DateTime date { get; set; }
        public string orderId { get; set; }
        public string receipt { get; set; }
    }

    public class VtexSaleOrderTrackingRequest
    {
        public bool isDelivered { get; set; }
        public string deliveredDate { get; set; }
    }

    public class VtexSaleOrderTrackingResponse : VtexSaleOrderInvoiceResponse
    {

    }

    public class VtexSaleOrderCancelResponse : VtexSaleOrderDispatchResponse
    {

    }

    public class VtexSaleOrderInvoiceItem
    {
        public string id { get; set; }
        public int price { get; set; }
        public int quantity { get; set; }
    }
}
