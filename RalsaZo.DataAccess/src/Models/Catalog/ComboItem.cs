/*
 * One slot of a combo. It names its combo and an alternative item, gives the quantity offered, and
 * holds two tag lists, regular and extra.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Catalog
{
    public class ComboItem
    {
        public int AlternativeComboItemID { get; set; }
        public int ComboID { get; set; }
        public int ComboItemID { get; set; }
        public List<ComboItemTag> ExtraTags { get; set; }
        public string Name { get; set; }
        public decimal OptionQuantity { get; set; }
        public List<ComboItemTag> Tags { get; set; }
    }
}
