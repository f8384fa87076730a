/*
 * Holds an address as strings plus two int? codes, so countryCode and federalUnitCode stay null
 * when absent rather than reading as zero.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class Address
    {
        public int? countryCode { get; set; }
        public int? federalUnitCode { get; set; }
        public string city { get; set; }
        public string neighborhood { get; set; }
        public string street { get; set; }
        public string streetNumber { get; set; }
        public string addressType { get; set; }
        public string zipCode { get; set; }
        public string additionalInfo { get; set; }
    }
}
