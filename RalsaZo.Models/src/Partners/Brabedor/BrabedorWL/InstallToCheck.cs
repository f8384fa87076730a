/*
 * Pairs an install ID with the CNPJ and CPF to check for it.
 */
namespace RalsaZo.Models.Partners.Brabedor.BrabedorWL
{
    public class InstallToCheck
    {
        public int InstallID { get; set; }
        public string Cnpj { get; set; }
        public string Cpf { get; set; }
    }
}
