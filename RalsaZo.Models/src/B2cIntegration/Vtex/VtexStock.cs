/*
 * Stock entry with lowercase property names; the SKU id and the date stay strings and are never
 * parsed.
 */
namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexStock
    {
        public string skuId { get; set; }
        public bool unlimitedQuantity { get; set; }
        public int quantity { get; set; }
        public string warehouseId { get; set; }
        public string dateUtcOnBalanceSystem { get; set; }
    }
}
