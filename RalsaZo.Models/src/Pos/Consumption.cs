/*
 * Holds a consumption and its items as settable data. Items has no initializer, so it is null
 * until assigned.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Pos
{
    public class Consumption
    {
        public int ClientQuantity { get; set; }
        public List<ConsumptionItem> Items { get; set; }
        public int BarTabNumber { get; set; }
        public decimal ConsumptionTotal { get; set; }
        public bool IsCourtesy { get; set; }
        public decimal CourtesyLimit { get; set; }
    }

    public class ConsumptionItem
    {
        public int ItemAmount { get; set; }
        public decimal ItemUnitValue { get; set; }
        /// <summary>
        /// Not computed here: ItemAmount 2 and ItemUnitValue 3.50 leave this at 0 until a caller
        /// sets it.
        /// </summary>
        public decimal ItemTotalValue { get; set; }
    }
}
