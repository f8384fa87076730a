/*
 * Holds an address as seven strings. number and zip_code are kept as text, so their formatting is
 * left as given.
 */
namespace RalsaZo.Models.Partners.Cora
{
    public class Address
    {
        public string street { get; set; }
        public string number { get; set; }
        public string district { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string complement { get; set; }
        public string zip_code { get; set; }
    }
}
