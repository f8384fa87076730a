/*
 * Holds one line item with whole-number amounts; Total is stored as given and is not computed from
 * Price, Quantity and Discount.
 */
namespace RalsaZo.Models.Partners.Provu
{
    public class ProvuSimpleItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Price { get; set; }
        public int Quantity { get; set; }
        public int Discount { get; set; }
        public int Total { get; set; }
    }
}
