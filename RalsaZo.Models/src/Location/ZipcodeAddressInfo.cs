/*
 * Describes an address found for a zip code, with float Latitude and Longitude and integer
 * Ibgecode and StateIbgecode.
 */
namespace RalsaZo.Models.Location
{
    public class ZipcodeAddressInfo
    {
        public string Address { get; set; }
        public string Neighborhood { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zipcode { get; set; }
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public int Ibgecode { get; set; }
        public int StateIbgecode { get; set; }
    }
}
