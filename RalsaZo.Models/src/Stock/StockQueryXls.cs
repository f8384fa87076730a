/*
 * Spreadsheet-shaped copy of StockQuery's name and value fields, without the IDs or the
 * per-location list.
 */
namespace RalsaZo.Models.Stock
{
    public class StockQueryXls
    {
        public string Name { get; set; }

        public double AmountAvailable { get; set; }

        public double MinimumStock { get; set; }

        public double TotalStockValue { get; set; }

        public double ItemUnitValue { get; set; }

        public double ItemValue { get; set; }
    }
}
