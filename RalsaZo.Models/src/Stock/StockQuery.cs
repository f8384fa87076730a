/*
 * Stock summary for one item and grid, with availability, minimum and values as doubles, and a
 * per-location breakdown list that is null until assigned.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Stock
{
    public class StockQuery
    {
        public int StockQueryID { get; set; }
        public string Name { get; set; }
        public int GridID { get; set; }
        public double AmountAvailable { get; set; }
        public double MinimumStock { get; set; }
        public double TotalStockValue { get; set; }
        public double ItemUnitValue { get; set; }
        public double ItemValue { get; set; }
        public List<StockQueryLocation> StockQueryLocationList { get; set; }
    }
}
