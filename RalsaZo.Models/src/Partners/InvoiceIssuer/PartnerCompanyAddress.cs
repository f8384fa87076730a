/*
 * Holds a company address as eight strings; Number is text, so values like 12A fit, and no field
 * is required.
 */
namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    public class PartnerCompanyAddress
    {
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Quarter { get; set; }
        public string CityName { get; set; }
        public string StateName { get; set; }
        public string ZipCode { get; set; }
        public string CountryName { get; set; }
    }
}
