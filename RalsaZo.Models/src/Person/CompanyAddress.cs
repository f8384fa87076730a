/*
 * Holds a company's address for invoicing through IAddressInvoice, carrying both text fields and
 * numeric IDs with official codes. Pairs such as ZipCode and Zipcode, or City and CityName, are
 * separate auto-properties with no link between them, so setting one leaves the other unchanged.
 * Billing and delivery defaults are two independent flags.
 */
using RalsaZo.Models.Fiscal;

namespace RalsaZo.Models.Person
{
    public class CompanyAddress : IAddressInvoice
    {
        public int CompanyAddressID { get; set; }
        public int? AddressID { get; set; }
        public bool IsDefaultBillingAddress { get; set; }
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Quarter { get; set; }
        public string District { get; set; }
        public string ZipCode { get; set; }
        public string Zipcode { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string CityName { get; set; }
        public string StateName { get; set; }
        public string CountryName { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// An int rather than a bool, so code that reads it has to compare it with a number.
        /// </summary>
        public int IsAddressCodeFilled { get; set; }
        public int CityID { get; set; }
        public int StateID { get; set; }
        public int CountryID { get; set; }
        public int CityIbgeCode { get; set; }
        public int CitySiafiCode { get; set; }
        public int StateIbgeCode { get; set; }
        public int CountryBacenCode { get; set; }
        public bool IsDefaultDeliveryAddress { get; set; }
    }
}
