/*
 * Shipment entry for an order: nullable ship and delivery dates, shipping type name, tracking
 * number and URL.
 */
using System;

namespace RalsaZo.Models.Marketplace
{
    public class OrderShippings
    {
        public DateTime? shipmentDate { get; set; }
        public DateTime? deliveryDate { get; set; }
        public string shippingTypeName { get; set; }
        public string trackingNumber { get; set; }
        public string trackingUrl { get; set; }
    }
}
