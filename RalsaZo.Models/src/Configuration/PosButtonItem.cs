/*
 * One item inside a POS button, with its quantity, its name and the full catalog Item.
 */
using RalsaZo.Models.Catalog;
using System.Collections.Generic;

namespace RalsaZo.Models.Configuration
{
    public class PosButtonItem
    {
        public long PosButtonItemID { get; set; }
        public long PosButtonID { get; set; }
        public int ItemID { get; set; }
        public int Amount { get; set; }
        public string Name { get; set; }
        public long TempID { get; set; }
        public Item Item { get; set; }

        /// <summary>
        /// Not initialized, unlike PosButton's item list, so it is null until set.
        /// </summary>
        public virtual List<PosButtonComboItemPrinter> PosButtonComboItemPrinter { get; set; }
    }
}
