/*
 * Plain data record for an item inside a combined entry, with string and integer IDs, a name, and
 * two lists of ComboItemTag that start null because nothing here creates them.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class CombinedItem
    {
        public string ID { get; set; }

        public int CombinedItemID { get; set; }

        public string ItemID { get; set; }

        public int CombinedID { get; set; }

        public string Name { get; set; }

        public List<ComboItemTag> Tags { get; set; }

        public List<ComboItemTag> ExtraTags { get; set; }
    }
}
