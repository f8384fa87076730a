/*
 * Adds refund data to BaseApiRequest: a decimal RefundValue, an int DocumentNumber, TaxNumber and
 * bank account strings, and an Identifier. Nothing here checks RefundValue.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixInRefundGenerateRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public int DocumentNumber { get; set; }
        public decimal RefundValue { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public string Identifier { get; set; }
    }
}
