/*
 * Places an ItemID in an e-commerce category and subcategory by id.
 */
namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceItemSummary
    {
        public int EcommerceCategoryID { get; set; }
        public int EcommerceSubcategoryID { get; set; }
        public int ItemID { get; set; }
    }
}
