/*
 * Install details for an agreement email: install domain and email, custom ecommerce domain,
 * company name, CNPJ and install ID.
 */
namespace RalsaZo.Models.Ecommerce
{
    public class EcommerceAgreementEmailInformation
    {
        public string InstallDomain { get; set; }
        public string EcommerceCustomDomain { get; set; }
        public int InstallID { get; set; }
        public string CompanyName { get; set; }
        public string InstallEmail { get; set; }
        public string Cnpj { get; set; }
    }
}
