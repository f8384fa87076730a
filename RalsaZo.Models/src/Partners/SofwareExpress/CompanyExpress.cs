/*
 * Company registration record with official and alternative names, CNPJ, Ie, Im and phone. It also
 * holds commercial, login and pendency emails, representative data, monthly invoicing, box
 * quantity and an address.
 */
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;
using RalsaZo.Models.Configuration;
using System.Security.Cryptography;

namespace RalsaZo.Models.Partners.SofwareExpress
{
    public class CompanyExpress
    {
        public string OfficialName { get; set; }
        public string AlternativeName { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Im { get; set; }
        public string Phone { get; set; }
        public string EmailComercial { get; set; }
        public string EmailLogin { get; set; }
        public string EmailPendency { get; set; }
        public string Representative { get; set; }
        /// <summary>
        /// Birthday, MonthlyInvoicing and QuantityBox are strings, so callers must format and parse
        /// them.
        /// </summary>
        public string Birthday { get; set; }
        public string CpfCnpj { get; set; }
        public string MonthlyInvoicing { get; set; }
        public string QuantityBox { get; set; }
        /// <summary>
        /// The type comes from RalsaZo.InvoiceIssuer.Models.Fiscal, chosen by the CompanyAddress
        /// alias at the top of the file.
        /// </summary>
        public CompanyAddress CompanyAddres { get; set; }
    }
}
