/*
 * Groups a category's id, name, Order and Visible flag with its subcategories; that list is null
 * until assigned.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Catalog
{
    public class EcommerceCategory
    {
        public int EcommerceCategoryID { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public bool Visible { get; set; }
        public List<EcommerceSubcategory> EcommerceSubcategoryList { get; set; }
    }
}
