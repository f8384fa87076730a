/*
 * Carries a client record: identity and tax fields, contact data, credit figures, and lists of
 * addresses, contacts, documents, bank details, Pix keys, financial events and history entries.
 * Client implements IClientInvoice. Several expression-bodied members hold no data of their own
 * and only return stored fields under other names. To change what they return, write the stored
 * property.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Partners.FidelityProgram;

namespace RalsaZo.Models.Person
{
    public class Client : IClientInvoice
    {
        public int? ClientID { get; set; }
        public int ClientTypeID { get; set; }
        public string ClientTypeName { get; set; }
        public string OfficialName { get; set; }
        public string Name { get; set; }
        public PersonEntityTypesEnum PersonEntityType { get; set; }
        public string Cpf { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentIssuer { get; set; }
        public string DocumentState { get; set; }
        public DateTime? Birthday { get; set; }
        public PersonGendersEnum? PersonGender { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Im { get; set; }
        public int? IcmsContributorTypeID { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string FiscalRecipientEmail { get; set; }
        public string Site { get; set; }
        public string Observation { get; set; }
        public bool WithholdingIss { get; set; }
        public bool RuralProducer { get; set; }
        public bool FinalConsumer { get; set; }
        public bool Blocked { get; set; }
        /// <summary>
        /// CreditLimit, AvailableCredit and UsedCredit are three separately stored values, and
        /// nothing here derives any one of them from the others.
        /// </summary>
        public decimal CreditLimit { get; set; }
        public decimal AvailableCredit { get; set; }
        public decimal UsedCredit { get; set; }
        public string OfflineID { get; set; }
        public List<ClientAddress> ClientAddressList { get; set; }
        /// <summary>
        /// Returns the same list instance as ClientAddressList, not a copy. It is null whenever
        /// that list is null, and a change made through either name shows in both.
        /// </summary>
        public List<ClientAddress> Addresses => ClientAddressList;
        public List<ClientContact> ClientContactList { get; set; }
        public List<ClientDocument> ClientDocumentList { get; set; }
        public List<ClientBankDetails> ClientBankDetailsList { get; set; }
        public List<PersonPixKey> ClientPixKeyList { get; set; }
        public List<FinancialEvent> ClientFinancialEventList { get; set; }
        public List<ClientHistory> ClientHistoryList { get; set; }

        public FidelityAccount FidelityAccount { get; set; }
        public ClientType ClientType { get; set; }
        public DocumentType DocumentType { get; set; }
        public B2cClient B2cClient { get; set; }

        /// <summary>
        /// CPF, CNPJ, EmailNfe, IE and IM are read-only aliases that return Cpf, Cnpj,
        /// FiscalRecipientEmail, Ie and Im, so they cannot be assigned directly.
        /// </summary>
        public string CPF => Cpf;

        public string CNPJ => Cnpj;

        public string EmailNfe => FiscalRecipientEmail;

        public string IE => Ie;

        public string IM => Im;

        public int? IssDiscount { get; set; }

        /// <summary>
        /// IsIssRetained mirrors WithholdingIss and IsConsumer mirrors FinalConsumer; set the
        /// stored flags to change them.
        /// </summary>
        public bool IsIssRetained => WithholdingIss;

        public bool IsConsumer => FinalConsumer;
        public int DiscountFeeRegionId { get; set; }
        public int DeliveryServiceID { get; set; }
    }
}
