/*
 * Holds an address mostly as strings, which read null when unset. BirthState, CityCode and
 * AddressType are ints and read 0 instead. PixGenerateStaticQRCodeRequest reuses this class.
 */
namespace RalsaZo.Models.Partners.FitBank
{
    public class Address
    {
        public string AddressLine { get; set; }
        public string AddressLine2 { get; set; }
        public string ZipCode { get; set; }
        public string Neighborhood { get; set; }
        public string CityName { get; set; }
        public string State { get; set; }
        public int BirthState { get; set; }
        public string Country { get; set; }
        public string Complement { get; set; }
        public string Reference { get; set; }
        public int CityCode { get; set; }
        public int AddressType { get; set; }
    }
}
