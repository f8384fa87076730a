/*
 * Holds an address with paired fields: street and streetName, number and streetNumber, district
 * and neighborhood. Each is its own property and nothing copies one into the other, so code
 * reading this class must check both members of a pair.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class DeliveryAddress
    {
        public Coordinates coordinates { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public string reference { get; set; }
        public string postalCode { get; set; }
        public string district { get; set; }
        public string neighborhood { get; set; }
        public string street { get; set; }
        public string streetName { get; set; }
        public string number { get; set; }
        public string streetNumber { get; set; }
        public string complement { get; set; }
    }
}
