/*
 * Links an item to one component quantity in a unit. The using alias takes ItemUnit from the
 * InvoiceIssuer fiscal namespace.
 */
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;

namespace RalsaZo.Models.Catalog
{
    public class ItemComposite
    {
        public int ItemCompositeID { get; set; }
        public int ItemID { get; set; }
        public Item Item { get; set; }
        public int ItemUnitID { get; set; }
        public ItemUnit ItemUnit { get; set; }
        public decimal Quantity { get; set; }
    }
}
