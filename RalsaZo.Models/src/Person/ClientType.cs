/*
 * Defines a client category with a general and a wholesale discount, a client count, and a list of
 * per-item discount entries.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Person
{
    public class ClientType
    {
        public int ClientTypeID { get; set; }
        public string Name { get; set; }
        public bool IsPreDefined { get; set; }
        public decimal Discount { get; set; }
        public decimal WholesaleDiscount { get; set; }
        public int ClientCount { get; set; }
        public List<ClientTypeItemDiscount> ClientTypeItemDiscountList { get; set; }
    }
}
