/*
 * Payloads for generating and validating tokens, each with an int tipoGeracao and an embedded
 * FidelityAccount. That name resolves to RalsaZo.Models.Partners.FidelityProgram.FidelityAccount
 * because this namespace is nested inside that one.
 */
namespace RalsaZo.Models.Partners.FidelityProgram.Partners.Marka
{
    public class CreateToken
    {
        public int tipoGeracao { get; set; }
        public string nome { get; set; }
        public string cpf { get; set; }
        public string celular { get; set; }
        public string email { get; set; }
        public FidelityAccount FidelityAccount { get; set; }
    }
    public class ValidateToken
    {
        public int tipoGeracao { get; set; }
        public string token { get; set; }
        public string celular { get; set; }
        public string cpf { get; set; }
        public FidelityAccount FidelityAccount { get; set; }
    }
}
