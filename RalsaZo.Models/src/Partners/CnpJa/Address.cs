/*
 * Holds an address as seven strings. Because number and zip are text, leading zeros or letters in
 * them are kept as given.
 */
namespace RalsaZo.Models.Partners.CnpJa
{
    public class Address
    {
        public string zip { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public string details { get; set; }
        public string number { get; set; }
        public string district { get; set; }
        public string street { get; set; }
    }
}
