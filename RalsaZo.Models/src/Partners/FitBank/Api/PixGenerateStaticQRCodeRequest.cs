/*
 * Adds the data for a static Pix QR code to BaseApiRequest: a decimal PrincipalValue, a PixKey,
 * bank account strings, a FitBank.Address, and an int TransactionPurpose that reads 0 unless set.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixGenerateStaticQRCodeRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public decimal PrincipalValue { get; set; }
        public string PixKey { get; set; }
        public RalsaZo.Models.Partners.FitBank.Address Address { get; set; }
        public string AdditionalData { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        public int TransactionPurpose { get; set; }
        public string Identifier { get; set; }
    }
}
