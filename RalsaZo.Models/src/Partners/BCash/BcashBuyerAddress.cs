/*
 * Address fields kept as strings, Number and ZipCode included, so nothing here parses them as
 * numbers.
 */
namespace RalsaZo.Models.Partners.BCash
{
    public class BcashBuyerAddress
    {
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Neighborhood { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
    }
}
