/*
 * subitems is a list of ItemOrder itself, so items can nest to any depth. Code that walks them
 * must recurse and must handle a null list.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.DeliveryApps.Rappi
{
    public class ItemOrder
    {
        public string sku { get; set; }
        public string name { get; set; }
        public decimal unit_price_with_discount { get; set; }
        public decimal quantity { get; set; }
        public string comments { get; set; }
        public List<ItemOrder> subitems { get; set; }
    }
}
