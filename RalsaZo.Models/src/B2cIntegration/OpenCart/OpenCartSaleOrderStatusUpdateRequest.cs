/*
 * Pairs an OpenCart order id with the SaleOrderStatusEnum value for a status update.
 */
using RalsaZo.Models.Sale;

namespace RalsaZo.Models.B2cIntegration.OpenCart
{
    public class OpenCartSaleOrderStatusUpdateRequest
    {
        public SaleOrderStatusEnum Status { get; set; }
        public int OpenCartOrderId { get; set; }
    }
}
