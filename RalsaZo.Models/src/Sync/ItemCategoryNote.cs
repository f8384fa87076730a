/*
 * Plain data record for a named note under an item category, referenced by a numeric
 * ItemCategoryID.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class ItemCategoryNote
    {
        public long ID { get; set; }

        public long ItemCategoryID { get; set; }

        public string Name { get; set; }

        public DateTime LastChange { get; set; }
    }
}
