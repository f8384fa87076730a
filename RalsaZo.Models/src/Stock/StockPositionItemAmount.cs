/*
 * Amount of one item held at one position of one stock location, together with the position code.
 */
namespace RalsaZo.Models.Stock
{
    public class StockPositionItemAmount
    {
        public int ItemID { get; set; }

        public int StockLocationID { get; set; }

        public int StockPositionID { get; set; }

        public string Code { get; set; }

        public decimal Amount { get; set; }
    }
}
