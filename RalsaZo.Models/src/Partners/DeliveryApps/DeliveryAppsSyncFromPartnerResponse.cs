using System.Collections.Generic;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    [IgnoreAngularGenerator]
    public class DeliveryAppsSyncFromPartnerResponse
    {
        public string Message { get; set; }
        /// <summary>
        /// These are catalog items from RalsaZo.Models.Catalog, not UberEats menu items.
        /// </summary>
        public List<Item> Items { get; set; }

    }
}
