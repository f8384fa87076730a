/*
 * Holds a slip beneficiary's document number, names and type; it has the same fields as the billet
 * beneficiary, without its hash.
 */
namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    public class Beneficiary
    {
        public string cnpjOrCpf { get; set; }

        public string corporateName { get; set; }

        public string fantasyName { get; set; }

        public string name { get; set; }

        public string type { get; set; }
    }
}
