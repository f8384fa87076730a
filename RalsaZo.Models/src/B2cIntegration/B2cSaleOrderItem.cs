/*
 * Links a store item reference within one B2cSaleOrder to the local sale order item id.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cSaleOrderItem
    {
        public int B2cSaleOrderItemID { get; set; }

        public int B2cSaleOrderID { get; set; }

        public string B2cItemRefId { get; set; }
        public int SaleOrderItemId { get; set; }
    }
}
