/*
 * Holds one company's registration: contact details, location, a token, the request date, an
 * active flag and its store count.
 */
using System;
namespace RalsaZo.Models.Partners.MMC
{
    public class CompanyRegistration
    {
        public string Phone { get; set; }
        public string CorporateName { get; set; }
        public DateTime RequestedDate { get; set; }
        /// <summary>
        /// Defaults to false, and StoreCount to 0, when left unset.
        /// </summary>
        public bool IsActive { get; set; }
        public string Token { get; set; }
        public string CNPJ { get; set; }
        public string ZipCode { get; set; }
        public string RepresentativeName { get; set; }
        public string Email { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public int StoreCount { get; set; }
    }
}
