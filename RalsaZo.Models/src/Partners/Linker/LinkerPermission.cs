/*
 * Linker permission request: company and person documents, an action and a token.
 */
namespace RalsaZo.Models.Partners.Linker
{
    public class LinkerPermission
    {
        public string cnpj { get; set; }
        public string cpf { get; set; }
        public string action { get; set; }
        public string token { get; set; }
    }
}
