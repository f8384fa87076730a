/*
 * Holds an address as seven strings; StreetNumber is text, so values like 12B fit.
 */
namespace RalsaZo.Models.Partners
{
    public class MoipAddress
    {
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string Complement { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
    }
}
