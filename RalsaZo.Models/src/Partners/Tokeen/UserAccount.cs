/*
 * Links a company and a user across two code spaces, since each has a RalsaZo code and a Tokeen
 * code. It also carries the CPF or CNPJ, the corporate and alternative names, the address, contact
 * data and two string lists.
 */
using System.Collections.Generic;
namespace RalsaZo.Models.Partners.Tokeen
{
    public class UserAccount
    {
        public string CompanyRalsaZoCode { get; set; }
        public string CompanyTokeenCode { get; set; }
        public string UserRalsaZoCode { get; set; }
        public string UserTokeenCode { get; set; }
        public string CPF { get; set; }
        public string CNPJ { get; set; }
        public string ObligationTokeenCode { get; set; }
        public string CorporateName { get; set; }
        public string AlternativeName { get; set; }
        public string PublicPlace { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Acquirers and CardBrandList are lists of plain strings, and like any reference property
        /// they stay null until assigned.
        /// </summary>
        public List<string> Acquirers { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string ZipCode { get; set; }
        public string Phone { get; set; }
        public List<string> CardBrandList { get; set; }
    }
}
