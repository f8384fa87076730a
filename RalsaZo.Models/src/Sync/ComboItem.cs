/*
 * Plain data record for an item within a combo: IDs, name, option quantity, item amount, and two
 * ComboItemTag lists that start null because nothing here creates them.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class ComboItem
    {
        public string ID { get; set; }

        public int ComboItemID { get; set; }

        public string ItemID { get; set; }

        public int ComboID { get; set; }

        public string Name { get; set; }

        public int OptionQuantity { get; set; }

        public int ItemAmount { get; set; }

        public List<ComboItemTag> Tags { get; set; }

        public List<ComboItemTag> ExtraTags { get; set; }
    }
}
