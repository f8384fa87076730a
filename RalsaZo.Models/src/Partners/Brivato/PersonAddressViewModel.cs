/*
 * Holds a postal address as nine free-form strings, including Zipcode and State, with no format
 * checks. ContactType also appears on PersonPhoneViewModel.
 */
namespace RalsaZo.Models.Partners.Brivato
{
    public class PersonAddressViewModel
    {
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Neighborhood { get; set; }
        public string Observation { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zipcode { get; set; }
        public string ContactType { get; set; }
    }
}
