/*
 * A named item category with its list of notes, which starts null.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Configuration
{
    public class ItemCategory
    {
        public int ItemCategoryID { get; set; }
        public string Name { get; set; }
        public List<ItemCategoryNote> ItemCategoryNotes { get; set; }
    }
}
