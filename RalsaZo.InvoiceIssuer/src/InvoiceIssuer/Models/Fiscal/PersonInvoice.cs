/*
 * Flat record of an invoice party: name, entity type, tax identifiers, contacts and tax flags. Its
 * addresses are a separate list of PersonInvoiceAddress objects that nothing here initialises, so
 * the list stays null until a caller assigns it.
 */
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using System.Collections.Generic;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class PersonInvoice
    {
        public int PersonInvoiceID { get; set; }
        public string OfficialName { get; set; }   
        public EnumPersonEntityType PersonEntityType { get; set; }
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
        /// <summary>
        /// Nullable, so an unset contributor type stays null rather than 0.
        /// </summary>
        public int? IcmsContributorTypeID { get; set; }
        public bool isConsumer { get; set; }
        public long? Suframa { get; set; }
        public bool WithHoldingISS { get; set; }
        public int? TaxExceptionTypeID { get; set; }
        public List<PersonInvoiceAddress> PersonInvoiceAddressList { get; set; }
    }
}
