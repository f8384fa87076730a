/*
 * Holds the buyer data used on fiscal invoices and maps it onto IClientInvoice through read-only
 * aliases over its own properties.
 */
using RalsaZo.Models.Fiscal;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Person
{
    public class PersonInvoice : IClientInvoice
    {
        public int PersonInvoiceID { get; set; }
        public string OfficialName { get; set; }
        public PersonEntityTypesEnum PersonEntityType { get; set; }
        public string Cpf { get; set; }
        public string DocumentNumber { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Im { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string FiscalRecipientEmail { get; set; }

        public bool Blocked { get; set; }
        public bool IsClient { get; set; }
        public int? IcmsContributorTypeID { get; set; }
        public bool IsConsumer { get; set; }
        public bool IsRuralProducer { get; set; }
        public long? Suframa { get; set; }
        public bool WithHoldingISS { get; set; }
        public List<PersonInvoiceAddress> PersonInvoiceAddressList { get; set; }
        #region - IClientInvoice -
        /// <summary>
        /// ClientID always has a value, taken from PersonInvoiceID, even though its type is
        /// nullable.
        /// </summary>
        public int? ClientID => PersonInvoiceID;
        public string Name => OfficialName;
        /// <summary>
        /// The upper-case aliases are left out of JSON, so only Cpf, Cnpj, Ie and Im carry those
        /// values when serialized. The remaining interface members are still written.
        /// </summary>
        [JsonIgnore]
        public string CPF => Cpf;
        [JsonIgnore]
        public string CNPJ => Cnpj;
        /// <summary>
        /// Prefers FiscalRecipientEmail. When that is null or empty, the result falls back to
        /// Email, which may itself be null or empty.
        /// </summary>
        public string EmailNfe
        {
            get
            {
                if (!string.IsNullOrEmpty(FiscalRecipientEmail))
                    return FiscalRecipientEmail;
                return Email;
            }
        }
        [JsonIgnore]
        public string IE => Ie;
        [JsonIgnore]
        public string IM => Im;
        /// <summary>
        /// IssDiscount is always null here, and IsIssRetained just mirrors WithHoldingISS.
        /// </summary>
        public int? IssDiscount => null;
        public bool IsIssRetained => WithHoldingISS;
        #endregion
    }
}
