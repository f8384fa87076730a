/*
 * Gathers one outgoing transfer on top of BaseApiRequest: the sending side (TaxNumber, PixKey,
 * PixKeyType and the Bank fields), the receiving side (the To-prefixed fields) and the amount with
 * its identifying text.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixOutGenerateRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string PixKey { get; set; }
        public PixKeyTypeEnum PixKeyType { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public string ToTaxNumber { get; set; }
        public string ToName { get; set; }
        public string ToBank { get; set; }
        public string ToBankBranch { get; set; }
        public string ToBankAccount { get; set; }
        public string ToBankAccountDigit { get; set; }
        public string ToISPB { get; set; }
        /// <summary>
        /// A plain int, unlike the typed PixKeyType, so any integer passes unchecked.
        /// </summary>
        public int AccountType { get; set; }
        public decimal Value { get; set; }
        public string Identifier { get; set; }
        /// <summary>
        /// Held as text, so no date parsing or format check happens here.
        /// </summary>
        public string PaymentDate { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable, so leaving it unset (null) stays distinct from an explicit 0.
        /// </summary>
        public int? SearchProtocol { get; set; }
    }
}
