/*
 * A component line of a production: the item, its quantity and the stock movement item that goes
 * with it.
 */
using RalsaZo.Models.Stock;

namespace RalsaZo.Models.Catalog
{
    public class ItemProductionItem
    {
        public Item Item { get; set; }
        public int ItemID { get; set; }
        public int ItemProductionID { get; set; }
        public decimal Quantity { get; set; }
        public StockMovementItem StockMovementItem { get; set; }
    }
}
