/*
 * Account details: the user, the company's CNPJ and name, and the account number and branch. The
 * number and branch are strings, so leading zeros survive.
 */
namespace RalsaZo.Models.Partners.Bs2
{
    public class Bs2AccountInfo
    {
        public string usuario { get; set; }
        public Empresa empresa { get; set; }
        public Conta conta { get; set; }
    }
    public class Empresa
    {
        public string cnpj { get; set; }
        public string nome { get; set; }
    }
    public class Conta
    {
        public string numero { get; set; }
        public string agencia { get; set; }
    }
}
