/*
 * Asks to pay a slip given its bar code and digitable line, with a decimal amount.
 */
namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    public class BankSlipPaymentRequest
    {
        public string barCode { get; set; }
        public string digitableLine { get; set; }
        public decimal amount { get; set; }
    }
}
