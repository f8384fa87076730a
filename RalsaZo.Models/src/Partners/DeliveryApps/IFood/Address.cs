/*
 * Holds a location as strings plus double latitude and longitude. Unset coordinates read 0, which
 * is also a valid point.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class Address
    {
        public string country { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public string street { get; set; }
        public string number { get; set; }
        public string district { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
    }
}
