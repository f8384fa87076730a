/*
 * Identifies an order by store id, number and local id, with its cancel date.
 */
using System;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cSaleOrderCancel
    {
        public int OrderEcommerceId { get; set; }
        public string OrderNumber { get; set; }
        public int OrderAppId { get; set; }
        public DateTime CancelDate { get; set; }
    }
}
