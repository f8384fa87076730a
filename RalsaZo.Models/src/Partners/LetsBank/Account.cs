/*
 * Holds five string fields of an account record with no logic, and each stays null until it is
 * set.
 */
namespace RalsaZo.Models.Partners.LetsBank
{
    public class Account
    {
        public string bankAccountNumber { get; set; }
        public string branchNumber { get; set; }
        public string cnpj { get; set; }
        public string corporateName { get; set; }
        public string status { get; set; }
    }
}
