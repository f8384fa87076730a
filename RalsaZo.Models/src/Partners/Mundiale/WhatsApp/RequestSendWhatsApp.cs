/*
 * Request body for sending WhatsApp messages. It holds a domain and a type plus sale orders, and
 * each order has an id, a phone and a Component with an optional firstName and a totalValue.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Mundiale.WhatsApp
{
    public class RequestSendWhatsApp
    {
        public string domain { get; set; }
        public string type { get; set; }
        public List<SaleOrder> saleOrders { get; set; }
    }

    public class SaleOrder
    {
        public int id { get; set; }
        public string phone { get; set; }
        public Component components { get; set; }
    }

    public class Component
    {
        /// <summary>
        /// Nullable, so an order can be sent without a first name.
        /// </summary>
        public string? firstName { get; set; }
        public decimal totalValue { get; set; }
    }
}
