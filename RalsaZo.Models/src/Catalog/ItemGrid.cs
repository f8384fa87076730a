/*
 * One grid variant of an item: a color and a size, with its own internal code and with minimum and
 * current stock as decimals.
 */
namespace RalsaZo.Models.Catalog
{
    public class ItemGrid
    {
        public int ItemGridID { get; set; }
        public int ItemID { get; set; }
        public string Name { get; set; }
        public int ColorID { get; set; }
        public Color Color { get; set; }
        public int SizeID { get; set; }
        public Size Size { get; set; }
        public decimal MinimumStock { get; set; }
        public decimal CurrentStock { get; set; }
        public string InternalCode { get; set; }
    }
}
