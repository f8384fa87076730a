/*
 * One location row of a stock summary, linked back by StockQueryID, with optional grid and
 * position, available amount and values as doubles.
 */
namespace RalsaZo.Models.Stock
{
    public class StockQueryLocation
    {
        public int StockQueryLocationID { get; set; }
        public int StockQueryID { get; set; }
        public int? GridID { get; set; }
        public string Name { get; set; }
        public double AmountAvailable { get; set; }
        public double ItemUnitValue { get; set; }
        public double TotalStockValue { get; set; }
        public int? StockPositionID { get; set; }
        public string StockPositionCode { get; set; }
        /// <summary>
        /// Non-nullable, unlike StockPositionID, so an unset destination reads as zero.
        /// </summary>
        public int DestinationStockPositionID { get; set; }
    }
}
