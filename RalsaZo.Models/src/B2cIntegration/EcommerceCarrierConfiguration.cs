/*
 * Settings record with no logic: a state, minimum and maximum values, a delivery time, optional
 * state and city IDs, an integer zip code range, a platform ID, and state and city objects.
 */
namespace RalsaZo.Models.B2cIntegration
{
    public class EcommerceCarrierConfiguration
    {
        public string State { get; set; }
        public decimal MinimumValue { get; set; }
        public decimal MaximumValue { get; set; }
        public int DeliveryTime { get; set; }
        public int? StateID { get; set; }
        public int? CityID { get; set; }
        public int ZipcodeFrom { get; set; }
        public int ZipcodeTo { get; set; }
        public int B2cPlaformID { get; set; }
        public RalsaZo.Models.Location.State UF { get; set; }
        public RalsaZo.Models.Location.City City { get; set; }
    }
}
