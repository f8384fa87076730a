/*
 * Holds an address as strings plus float latitude and longitude. A float keeps about seven
 * significant digits, fewer than the double used by the IFood Address.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class Address
    {
        public string country { get; set; }
        public string state { get; set; }
        public float latitude { get; set; }
        public float longitude { get; set; }
        public string city { get; set; }
        public string district { get; set; }
        public string street { get; set; }
        public string number { get; set; }
        public string postalCode { get; set; }
        public string complement { get; set; }
    }
}
