/*
 * Plain data record for an item's unit breakdown: measure unit, amount and sale value, all
 * nullable except LastChange.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class Fragmentation
    {
        public int? ItemID { get; set; }

        public int? ItemUnitID { get; set; }

        public string MeasureUnit { get; set; }

        public int? Amount { get; set; }

        public double? SaleValue { get; set; }

        public DateTime LastChange { get; set; }
    }
}
