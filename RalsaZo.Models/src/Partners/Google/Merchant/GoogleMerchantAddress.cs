/*
 * Holds a postal address and turns it into an anonymous object whose members use camelCase names.
 */
namespace RalsaZo.Models.Partners.Google.Merchant
{
    public class GoogleMerchantAddress
    {
        public string StreetAddress { get; set; }
        public string Locality { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }

        public object ToResource()
        {
            // Values are read at call time, so later property changes do not reach an object
            // already returned; null properties pass through as null.
            return new
            {
                streetAddress = StreetAddress,
                locality = Locality,
                region = Region,
                postalCode = PostalCode,
                country = Country,
            };
        }
    }
}
