/*
 * Pairs a local item id and sale price with its store item.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cItemPrice
    {
        public int ItemId { get; set; }
        public decimal SalePrice { get; set; }
        public B2cItem B2cItem { get; set; }
    }
}
