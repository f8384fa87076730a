/*
 * Carries one balance figure, the available amount, as a decimal so the cents are kept.
 */
namespace RalsaZo.Models.Partners.LetsBank.BankAccount
{
    public class AccountBalance
    {
        public decimal availableValue { get; set; }
    }
}
