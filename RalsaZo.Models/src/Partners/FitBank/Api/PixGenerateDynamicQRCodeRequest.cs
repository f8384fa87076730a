/*
 * Request to generate a dynamic Pix QR code without a due date. It gives the key, payer,
 * principal, expiration, address, bank account, additional data, transaction settings and an
 * identifier.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixGenerateDynamicQRCodeRequest : BaseApiRequest
    {
        public string PixKey { get; set; }
        public string TaxNumber { get; set; }
        public string PayerTaxNumber { get; set; }
        public string PayerName { get; set; }
        /// <summary>
        /// PrincipalValue and TransactionValue are decimal here, unlike the int amounts in the
        /// change and due-date requests.
        /// </summary>
        public decimal PrincipalValue { get; set; }
        public string ExpirationDate { get; set; }
        public Address Address { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        /// <summary>
        /// The change type, purpose, modality and transaction change fields are raw integer codes.
        /// </summary>
        public int ChangeType { get; set; }
        public List<PixAdditionalData> AdditionalData { get; set; }
        public string PayerRequest { get; set; }
        public int TransactionPurpose { get; set; }
        public decimal TransactionValue { get; set; }
        public int AgentModality { get; set; }
        public int TransactionChangeType { get; set; }
        public string Identifier { get; set; }
    }
}
