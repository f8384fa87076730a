/*
 * Carries the stock of one grid entry, linking the local item and grid ids and the loaded ItemGrid
 * to the store grid's id, reference and name.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItemGridStock
    {
        public Catalog.ItemGrid ItemGrid { get; set; }
        public int ItemID { get; set; }
        public int ItemGridID { get; set; }
        public int B2cItemGridID { get; set; }
        public string B2cItemGridRefId { get; set; }
        public string B2cItemGridName { get; set; }
        public decimal StockQuantity { get; set; }
    }
}
