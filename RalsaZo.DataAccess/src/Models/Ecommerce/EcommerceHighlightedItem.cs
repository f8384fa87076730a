/*
 * A highlighted storefront item: an item ID and its position.
 */
namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceHighlightedItem
    {
        public int ItemID { get; set; }
        public int Position { get; set; }
    }
}
