/*
 * Represents one address of an invoice person with its IBGE, SIAFI and BACEN codes. StateIbgeCode
 * is the only computed member.
 */
namespace RalsaZo.Models.Person
{
    public class PersonInvoiceAddress
    {
        public int PersonInvoiceAddressID { get; set; }
        public int PersonInvoiceID { get; set; }
        public int AddressTypeID { get; set; }
        /// <summary>
        /// AddressID is nullable, unlike the other ids in this class.
        /// </summary>
        public int? AddressID { get; set; }
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Zipcode { get; set; }
        public int CityIbgeCode { get; set; }
        public int CitySiafiCode { get; set; }
        /// <summary>
        /// Takes the first two decimal digits of CityIbgeCode, which in IBGE city codes are the
        /// state code: 3550308 becomes "3550308", then "35", then 35. Zero or any one-digit code
        /// gives 0, because it cannot supply two digits.
        /// </summary>
        public int StateIbgeCode
        {
            get
            {
                if (CityIbgeCode == 0 || CityIbgeCode.ToString().Length < 2)
                    return 0;

                return int.Parse(CityIbgeCode.ToString().Substring(0, 2));
            }
        }
        public bool CanDelete { get; set; }
        public int CountryBacenCode { get; set; }
        public bool IsActive { get; set; }
        public bool IsExterior { get; set; }
        public bool? IsProvisionStart { get; set; }
    }
}
