/*
 * A rule of a discount campaign, with IDs for an ecommerce category, subcategory and item, and its
 * Type kept as a string.
 */
namespace RalsaZo.Models.Catalog
{
    public class DiscountCampaignRule
    {
        public int DiscountCampaignRuleID { get; set; }
        public int EcommerceCategoryID { get; set; }
        public int EcommerceSubcategoryID { get; set; }
        public int ItemID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
