/*
 * Describes a stock location: its name, its storage type as both id and object, active, system and
 * position flags, and lists of positions, items and inventories.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Stock
{
    public class StockLocation
    {
        public int StockLocationID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// StorageTypeID and StorageType are set separately, and nothing here keeps them in step.
        /// </summary>
        public int StorageTypeID { get; set; }
        public StorageType StorageType { get; set; }
        public bool Active { get; set; }
        public bool System { get; set; }
        public bool UsePosition { get; set; }
        public List<StockPosition> Positions { get; set; }
        public List<StockItemSummary> Items { get; set; }
        public List<StockInventory> Inventories { get; set; }
    }
}
