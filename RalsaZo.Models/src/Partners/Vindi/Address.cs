/*
 * Holds one address with eight string fields, from street and number through city, state and
 * country.
 */
namespace RalsaZo.Models.Partners.Vindi
{
    public class Address
    {
        public string street { get; set; }
        public string number { get; set; }
        public string additional_details { get; set; }
        public string zipcode { get; set; }
        public string neighborhood { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
    }
}
