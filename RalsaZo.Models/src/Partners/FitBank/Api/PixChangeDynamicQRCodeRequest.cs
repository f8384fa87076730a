/*
 * Request to change a dynamic Pix QR code chosen by DocumentNumber. It resends the payer, key,
 * expiration, address, additional data and transaction settings.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixChangeDynamicQRCodeRequest : BaseApiRequest
    {
        public string PixKey { get; set; }
        public string TaxNumber { get; set; }
        public string PayerTaxNumber { get; set; }
        public string PayerName { get; set; }
        /// <summary>
        /// Principal and transaction values are int here, but the generate request holds them as
        /// decimal.
        /// </summary>
        public int PrincipalValue { get; set; }
        public string ExpirationDate { get; set; }
        public Address Address { get; set; }
        /// <summary>
        /// The change type and the transaction codes further down are raw integers with no enum
        /// here.
        /// </summary>
        public int ChangeType { get; set; }
        public List<PixAdditionalData> AdditionalData { get; set; }
        public string PayerRequest { get; set; }
        public int DocumentNumber { get; set; }
        public int TransactionPurpose { get; set; }
        public int TransactionValue { get; set; }
        public int TransactionChangeType { get; set; }
        public int AgentModality { get; set; }
    }
}
