/*
 * Request to pay a billet by barcode. It names the beneficiary, guarantor, payer and fee payer,
 * and gives the amounts, dates, tags, rate, bank account and entries.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PaymentBilletOutGenerateRequest : BaseApiRequest
    {
        public string Name { get; set; }
        public string TaxNumber { get; set; }
        public string BeneficiaryTaxNumber { get; set; }
        public string BeneficiaryName { get; set; }
        public string GuarantorTaxNumber { get; set; }
        public string GuarantorName { get; set; }
        public string PayerTaxNumber { get; set; }
        public string PayerName { get; set; }
        public string MailToSend { get; set; }
        public string PhoneToSend { get; set; }
        public string Barcode { get; set; }
        /// <summary>
        /// PrincipalValue is decimal, but DiscountValue and ExtraValue are int, so a fractional
        /// discount or extra cannot be carried.
        /// </summary>
        public decimal PrincipalValue { get; set; }
        public int DiscountValue { get; set; }
        public int ExtraValue { get; set; }
        /// <summary>
        /// Payment and due dates are strings, and no format is checked here.
        /// </summary>
        public string PaymentDate { get; set; }
        public string DueDate { get; set; }
        public PaymentTags Tags { get; set; }
        public string Description { get; set; }
        public string Identifier { get; set; }
        /// <summary>
        /// RateValue is read together with the integer RateValueType, whose codes are not defined
        /// here.
        /// </summary>
        public decimal RateValue { get; set; }
        public int RateValueType { get; set; }
        public int PaymentSubType { get; set; }
        /// <summary>
        /// The fee payer fields describe a separate party from the payer and from the account
        /// fields further down.
        /// </summary>
        public string FeePayerFullName { get; set; }
        public string FeePayerTaxNumber { get; set; }
        public string FeePayerMail { get; set; }
        public string FeePayerBank { get; set; }
        public string FeePayerBankBranch { get; set; }
        public string FeePayerBankAccount { get; set; }
        public string FeePayerBankAccountDigit { get; set; }
        public string FeePayerTradingName { get; set; }
        public string FeePayerLegalName { get; set; }
        public string FeePayerIdentityDocument { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public PaymentEntries Entries { get; set; }
    }
}
