/*
 * Plain holder of one SKU's quantity, price and item dimensions.
 */
namespace RalsaZo.Models.Carrier
{
    public class InvoiceItem
    {
        public int SkuId { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public ItemDimensions Dimensions { get; set; }
    }
}
