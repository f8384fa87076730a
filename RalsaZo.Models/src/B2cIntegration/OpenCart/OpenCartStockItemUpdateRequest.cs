/*
 * Holds one SKU and the quantity given for it in an OpenCart stock update.
 */
namespace RalsaZo.Models.B2cIntegration.OpenCart
{
    public class OpenCartStockItemUpdateRequest
    {
        public string Sku { get; set; }
        public int Quantity { get; set; }
    }
}
