/*
 * Plain data record for a named button in a button group that points to one item, with optional
 * order number and sync date.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class Button
    {
        public string ID { get; set; }

        public long ButtonGroupID { get; set; }

        public long ItemID { get; set; }

        public string Name { get; set; }

        public DateTime LastChange { get; set; }

        public int? OrderNumber { get; set; }

        /// <summary>
        /// Kept beside ItemID; nothing in this class keeps the two in step.
        /// </summary>
        public virtual Item Item { get; set; }

        public DateTime? SyncDate { get; set; }
    }
}
