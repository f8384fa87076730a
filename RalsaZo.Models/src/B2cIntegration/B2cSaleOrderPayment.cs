/*
 * Links a store order's payment id to the local payment id under one B2cSaleOrder.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class B2cSaleOrderPayment
    {
        public int B2cSaleOrderPaymentID { get; set; }
        public int B2cSaleOrderID { get; set; }
        public int B2cEcommerceSaleOrderPaymentID { get; set; }
        public int B2cAppSaleOrderPaymentID { get; set; }
    }
}
