/*
 * Plain data record that links an item ID to a tag ID, with a name and an optional last-change
 * time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class ItemTag
    {
        public string ID { get; set; }

        public int ItemTagID { get; set; }

        public int ItemID { get; set; }

        public int TagID { get; set; }

        public string Name { get; set; }

        public DateTime? LastChange { get; set; }
    }
}
