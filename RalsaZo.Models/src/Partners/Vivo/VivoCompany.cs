/*
 * Holds a company's CNPJ, installation external code, email, phone and name as strings.
 */
namespace RalsaZo.Models.Partners.Vivo
{
    public class VivoCompany
    {
        public string CNPJ { get; set; }
        public string InstallationExternalCode { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string CompanyName { get; set; }
    }
}
