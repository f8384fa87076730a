/*
 * Request to generate a dynamic Pix QR code with a due date. It gives the key, payer, principal,
 * address, due and expiration dates, bank account, rebate, interest, fine and additional data.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixGenerateDynamicQRCodeDueDateRequest : BaseApiRequest
    {
        public string PixKey { get; set; }
        public string TaxNumber { get; set; }
        public string PayerTaxNumber { get; set; }
        public string PayerName { get; set; }
        /// <summary>
        /// Principal, rebate, interest and fine are int, so fractional amounts cannot be expressed.
        /// </summary>
        public int PrincipalValue { get; set; }
        public Address Address { get; set; }
        /// <summary>
        /// Due and expiration dates stay strings, and no format is checked here.
        /// </summary>
        public string DueDate { get; set; }
        public string ExpirationDate { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public int RebateValue { get; set; }
        public int InterestValue { get; set; }
        public int FineValue { get; set; }
        public List<PixAdditionalData> AdditionalData { get; set; }
        public string PayerRequest { get; set; }
        public string Identifier { get; set; }
    }
}
