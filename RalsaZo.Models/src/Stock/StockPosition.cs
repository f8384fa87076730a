/*
 * A storage position inside one stock location, addressed by street, corridor, shelf and floor,
 * with its own code, active flag and code image string.
 */
namespace RalsaZo.Models.Stock
{
    public class StockPosition
    {
        public int StockPositionID { get; set; }
        public int StockLocationID { get; set; }
        public string Street { get; set; }
        public int Corridor { get; set; }
        public int Shelf { get; set; }
        public int Floor { get; set; }
        public string Code { get; set; }
        public bool IsActive { get; set; }
        public string CodeImage { get; set; }
    }
}
