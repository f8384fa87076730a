/*
 * Plain data record for a named item category with string ID, OfflineID and change time.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class ItemCategory
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string OfflineID { get; set; }

        public DateTime LastChange { get; set; }
    }
}
