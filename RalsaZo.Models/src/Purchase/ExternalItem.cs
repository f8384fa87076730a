using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Purchase
{
    /// <summary>
    /// RalsazoItem is the matched catalog item and is null until the item has been mapped.
    /// </summary>
    public class ExternalItem
    {
        public string SKU { get; set; }

        public string EAN { get; set; }

        public string name { get; set; }

        public decimal Quantity { get; set; }

        public decimal UnitPrice { get; set; }

        public Item RalsazoItem { get; set; }
    }
}
