/*
 * Pairs an Agency and an Account with a third DV string.
 */
namespace RalsaZo.Models.Financial.Cnab
{
    public class CheckingAccount
    {
        public Agency Agencia { get; set; }
        public Account Conta { get; set; }
        public string DV { get; set; }
    }
}
