/*
 * Keeps subTotal, orderAmount, deliveryFee and additionalFees as separate decimals; none of them
 * is summed here.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class Total
    {
        public decimal subTotal { get; set; }
        public decimal orderAmount { get; set; }
        public decimal deliveryFee { get; set; }
        public decimal additionalFees { get; set; }
    }
}
