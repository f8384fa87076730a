/*
 * Groups price items under one client type, with that type's name and two decimal discount values,
 * and PriceItemList starts null until it is assigned.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class PriceList
    {
        public int ClientTypeID { get; set; }

        public string ClientType { get; set; }

        public decimal VlPercDiscount { get; set; }

        public decimal VlPercWholesaleDiscount { get; set; }

        public virtual List<PriceItem> PriceItemList { get; set; }
    }
}
