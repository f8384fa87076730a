/*
 * Holds total_to_pay, total_order and total_products_with_discount as decimals plus nested
 * Charges; nothing sums them here.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.Rappi
{
    public class Total
    {
        public decimal total_to_pay { get; set; }
        public decimal total_order { get; set; }
        public decimal total_products_with_discount { get; set; }
        public Charges charges { get; set; }
    }
}
