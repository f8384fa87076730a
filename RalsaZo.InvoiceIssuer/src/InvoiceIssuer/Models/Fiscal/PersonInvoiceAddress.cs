/*
 * One address of a PersonInvoice, linked back by PersonInvoiceID. It holds text names for city,
 * state and country alongside numeric ids and codes for the same places, and nothing keeps the
 * text and the codes consistent.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class PersonInvoiceAddress
    {
        public int PersonInvoiceAddressID { get; set; }
        public int PersonInvoiceID { get; set; }
        public int AddressTypeID { get; set; }
        /// <summary>
        /// AddressID is nullable, while the other ids and codes are plain ints that default to 0.
        /// </summary>
        public int? AddressID { get; set; }
        public string Address { get; set; }
        public string Number { get; set; } 
        public string Complement { get; set; } 
        public string District { get; set; } 
        public string City { get; set; } 
        public int CityID { get; set; } 
        public string State { get; set; }  
        public int StateID { get; set; } 
        public string Country { get; set; }  
        public string Zipcode { get; set; }  
        public int CityIbgeCode { get; set; }
        public int CitySiafiCode { get; set; }
        public int StateIbgeCode { get; set; }
        public bool CanDelete { get; set; }
        public int CountryBacenCode { get; set; }
        /// <summary>
        /// A three-state flag: true, false, or null when it was not given.
        /// </summary>
        public bool? IsProvisionStart { get; set; }
    }
}
