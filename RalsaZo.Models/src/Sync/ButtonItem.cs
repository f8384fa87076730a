/*
 * Plain data record for one item on a button, with both a string ID and an int ButtonItemID, the
 * item's ID and name, and an amount.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class ButtonItem
    {
        public string ID { get; set; }

        public int ButtonItemID { get; set; }

        public long ButtonID { get; set; }

        public string ItemID { get; set; }

        public string ItemName { get; set; }

        /// <summary>
        /// Decimal, unlike the double amounts used in ConsumptionItem.
        /// </summary>
        public decimal Amount { get; set; }

        public DateTime LastChange { get; set; }

        public DateTime? SyncDate { get; set; }
    }
}
