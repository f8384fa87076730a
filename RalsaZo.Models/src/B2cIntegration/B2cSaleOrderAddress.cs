/*
 * Links a store order's address id, B2cEcommerceSaleOrderAddressID, to the local address id under
 * one B2cSaleOrder.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cSaleOrderAddress
    {
        public int B2cSaleOrderAddressID { get; set; }
        public int B2cSaleOrderID { get; set; }
        public int B2cEcommerceSaleOrderAddressID { get; set; }
        public int B2cAppSaleOrderAddressID { get; set; }
    }
}
