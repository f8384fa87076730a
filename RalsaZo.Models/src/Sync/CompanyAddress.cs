/*
 * Company address for sync, exposed through IAddressInvoice. Its string ID sits beside a nullable
 * numeric AddressID.
 */
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Models.Sync
{
    public class CompanyAddress : IAddressInvoice
    {
        public string ID { get; set; }
        public int? AddressID { get; set; }
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Quarter { get; set; }
        public string ZipCode { get; set; }
        public string CityName { get; set; }
        public string StateName { get; set; }
        public string CountryName { get; set; }
        public int IsAddressCodeFilled { get; set; }
        public int CityID { get; set; }
        public int StateID { get; set; }
        public int CountryID { get; set; }
        public int CityIbgeCode { get; set; }
        public int CitySiafiCode { get; set; }
        public int StateIbgeCode { get; set; }
        public int CountryBacenCode { get; set; }
        /// <summary>
        /// An int flag, not the bool IsDefaultBillingAddress of Person.CompanyAddress, so copying
        /// between the two needs a conversion.
        /// </summary>
        public int IsBillingAddress { get; set; }
    }
}
