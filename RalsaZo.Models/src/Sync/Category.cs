/*
 * Plain data record for a named, ordered category with selected and visible flags that carries its
 * subcategories as a list.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sync
{
    public class Category
    {
        public long CategoryID { get; set; }

        public string Name { get; set; }

        public int Order { get; set; }

        public bool Selected { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until assigned; each SubCategory also repeats the
        /// parent's ID and name.
        /// </summary>
        public List<SubCategory> SubcategoryList { get; set; }

        public DateTime? SyncDate { get; set; }

        public DateTime LastChange { get; set; }
    }
}
