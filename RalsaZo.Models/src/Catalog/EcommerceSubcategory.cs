/*
 * Links a subcategory to its parent by EcommerceCategoryID and repeats the parent's name. Its item
 * summary list is null until assigned.
 */
namespace RalsaZo.Models.Catalog
{
    public class EcommerceSubcategory
    {
        public int EcommerceSubcategoryID { get; set; }
        public int EcommerceCategoryID { get; set; }
        public string Name { get; set; }
        public string EcommerceCategoryName { get; set; }
        public bool Visible { get; set; }
        public System.Collections.Generic.List<RalsaZo.Models.Ecommerce.EcommerceItemSummary> ItemList { get; set; }
    }
}
