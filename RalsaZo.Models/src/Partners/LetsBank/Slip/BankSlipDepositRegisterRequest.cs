/*
 * Asks to register a deposit slip for one decimal amount.
 */
namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    public class BankSlipDepositRegisterRequest
    {
        public decimal amount { get; set; }
    }
}
