/*
 * Identifies an order by store id, number and local id and holds its status twice, as raw text and
 * as B2cSaleOrderStatusEnum, with an optional date.
 */
using System;

namespace RalsaZo.Models.B2cIntegration
{
    public class B2cSaleOrderStatus
    {
        public int OrderEcommerceId { get; set; }

        public string OrderNumber { get; set; }

        public int OrderAppId { get; set; }

        public string CurrentSaleOrderStatus { get; set; }
        
        public B2cSaleOrderStatusEnum B2cSaleOrderStatusEnum { get; set; }

        public DateTime? StatusDate { get; set; }
    }
}
