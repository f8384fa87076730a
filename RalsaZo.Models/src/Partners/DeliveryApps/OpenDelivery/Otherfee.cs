/*
 * Pairs a fee type string with a price object of type PriceOtherFee.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class Otherfee
    {
        public string type { get; set; }
        public PriceOtherFee price { get; set; }
    }
}
