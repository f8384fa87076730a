/*
 * Cart line: product ID, quantity, box flag, seller, and nullable unit value and stock quantity.
 */
namespace RalsaZo.Models.Marketplace
{
    public class ShoppingCartProduct
    {
        public int productID { get; set; }
        public int quantity { get; set; }
        public bool isBox { get; set; }
        public string seller { get; set; }
        public decimal? unitValue { get; set; }
        public int? stockQuantity { get; set; }
    }
}
