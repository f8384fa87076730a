/*
 * Adds TaxNumber, bank account strings and an int PixKeyType to BaseApiRequest; PixKeyType reads 0
 * unless set.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class PixKeyCreateRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public int PixKeyType { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
    }
}
