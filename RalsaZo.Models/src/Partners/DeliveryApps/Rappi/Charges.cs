/*
 * Holds shipping and service_fee as decimals, each of which reads 0 when unset.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.Rappi
{
    public class Charges
    {
        public decimal shipping { get; set; }
        public decimal service_fee { get; set; }
    }
}
