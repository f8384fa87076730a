/*
 * Ties an ItemID to its category and subcategory ids.
 */
namespace RalsaZo.Models.Catalog
{
    public class ItemSummary
    {
        public int CategoryID { get; set; }
        public int ItemID { get; set; }
        public int SubcategoryID { get; set; }
    }
}
