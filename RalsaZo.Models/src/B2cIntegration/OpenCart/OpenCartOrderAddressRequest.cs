/*
 * Order address fields, each held as a string, number and zip code included; nothing here
 * validates or formats them.
 */
namespace RalsaZo.Models.B2cIntegration.OpenCart
{
    public class OpenCartOrderAddressRequest
    {
        public string contactName { get; set; }
        public string address { get; set; }
        public string number { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zipCode { get; set; }
        public string complement { get; set; }
    }
}
