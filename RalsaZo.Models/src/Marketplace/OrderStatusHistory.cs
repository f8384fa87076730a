/*
 * One dated order status change with its notes.
 */
using System;

namespace RalsaZo.Models.Marketplace
{
    public class OrderStatusHistory
    {
        public DateTime date { get; set; }
        public string orderStatus { get; set; }
        public string notes { get; set; }
    }
}
