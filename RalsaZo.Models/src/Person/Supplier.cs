/*
 * Holds a supplier record: its type, carrier, rural-producer and abroad flags, personal and tax
 * identifiers, and contact details. It also holds child lists for addresses, contacts, documents,
 * bank details, Pix keys and financial events. There is no logic; every member is a settable
 * property.
 */
using RalsaZo.Models.Financial;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Person
{
    public class Supplier
    {
        public int SupplierID { get; set; }
        /// <summary>
        /// SupplierTypeID and the SupplierType object are set separately, and nothing here keeps
        /// them matching.
        /// </summary>
        public int SupplierTypeID { get; set; }
        public string OfficialName { get; set; }
        public string Name { get; set; }
        public bool Blocked { get; set; }

        public bool IsCarrier { get; set; }
        public bool RuralProducer { get; set; }
        public bool InExterior { get; set; }

        public PersonEntityTypesEnum PersonEntityType { get; set; }

        public string Cpf { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentIssuer { get; set; }
        public string DocumentState { get; set; }
        public DateTime? Birthday { get; set; }
        public PersonGendersEnum PersonGender { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Im { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Kept apart from Email, like the same-named field that PersonInvoice prefers for its
        /// fiscal e-mail.
        /// </summary>
        public string FiscalRecipientEmail { get; set; }
        public string Site { get; set; }
        public string Observation { get; set; }

        public List<SupplierAddress> SupplierAddressList { get; set; }
        public List<SupplierContact> SupplierContactList { get; set; }
        public List<SupplierDocument> SupplierDocumentList { get; set; }
        public List<SupplierBankDetails> SupplierBankDetailsList { get; set; }
        public List<PersonPixKey> SupplierPixKeyList { get; set; }
        public List<FinancialEvent> SupplierFinancialEventList { get; set; }
        /// <summary>
        /// Its element type is CompanyAddress rather than SupplierAddress, unlike
        /// SupplierAddressList.
        /// </summary>
        public List<CompanyAddress> SupplierAddressListMobile { get; set; }
        public SupplierType SupplierType { get; set; }
        /// <summary>
        /// Nullable, so a supplier may have no ICMS contributor type.
        /// </summary>
        public int? IcmsContributorTypeID { get; set; }
    }
}
