/*
 * Plain data record for a named subcategory with selected and visible flags and a list of item
 * summaries.
 */
using System;

namespace RalsaZo.Models.Sync
{
    public class SubCategory
    {
        public long SubcategoryID { get; set; }

        public long CategoryID { get; set; }

        /// <summary>
        /// Copy of the parent category's name; nothing in this class keeps it in step with the
        /// Category.
        /// </summary>
        public string CategoryName { get; set; }

        public string Name { get; set; }

        public bool Selected { get; set; }

        public bool Visible { get; set; }

        public DateTime? SyncDate { get; set; }

        public DateTime LastChange { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        public System.Collections.Generic.List<RalsaZo.Models.Catalog.ItemSummary> ItemList { get; set; }
    }
}
