/*
 * Holds one company address as a flat set of mutable auto-properties with no logic, so every id,
 * flag and code is whatever the caller assigns; unset ints read as 0 and unset strings as null.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    /// <summary>
    /// Company address row. Both Address/Number/Complement/District/Zipcode and
    /// StreetName/StreetNumber/AddressComplement/Quarter/ZipCode exist and are set independently.
    /// </summary>
    public class CompanyAddress
    {
        public int InstallID { get; set; }
        /// <summary>
        /// Nullable, unlike the other ids.
        /// </summary>
        public int? AddressID { get; set; }
        public int PersonID { get; set; }
        public int CompanyAddressID { get; set; }
        public string CompanyFullAddress { get; set; }
        /// <summary>
        /// InAddress and the In/IsDefault pairs below are plain ints, not bools, so nothing here
        /// limits them to 0 or 1, and callers must agree on the values.
        /// </summary>
        public int InAddress { get; set; }
        public string StreetName { get; set; }
        public string StreetNumber { get; set; }
        public string AddressComplement { get; set; }
        public string Quarter { get; set; }
        /// <summary>
        /// City, state and country each carry a local id plus separate int codes; an unset code
        /// reads as 0 and cannot be told apart from a stored 0.
        /// </summary>
        public int CityID { get; set; }
        public string City { get; set; }
        public int CityIbgeCode { get; set; }
        public int CitySiafiCode { get; set; }
        public int StateID { get; set; }
        public string State { get; set; }
        public string StateUF { get; set; }
        public int StateIbgeCode { get; set; }
        public int CountryID { get; set; }
        public string Country { get; set; }
        public int CountryBacenCode { get; set; }
        public string ZipCode { get; set; }
        /// <summary>
        /// Latitude and Longitute are strings, so no number format or range is enforced here.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitute { get; set; }
        public string AddressName { get; set; }
        public string OfficialName { get; set; }
        public int AddressTypeID { get; set; }
        public string AddressType { get; set; }
        public int InFatAddress { get; set; }
        public int IsDefaultFatAddress { get; set; }
        public int InEcmAddress { get; set; }
        public int IsDefaultEcmAddress { get; set; }
        public int InEntAddress { get; set; }
        public int IsDefaultEntAddress { get; set; }
        public int InAddressCodeFilled { get; set; }
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string District { get; set; }
        public string Zipcode { get; set; }
        /// <summary>
        /// Nullable, so it has three states: null when unset, true or false.
        /// </summary>
        public bool? IsProvisionStart { get; set; }
        /// <summary>
        /// Last change of the address, in ticks.
        /// </summary>
        public long ControlDate { get; set; }
    }
}
