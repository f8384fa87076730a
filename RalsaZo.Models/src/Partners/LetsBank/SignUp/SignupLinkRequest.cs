/*
 * Carries the applicant's name, both cpf and cnpj, an email and a mobile, and a redirect URI for
 * requesting a signup link.
 */
namespace RalsaZo.Models.Partners.LetsBank.SignUp
{
    public class SignupLinkRequest
    {
        public string name { get; set; }
        public string cpf { get; set; }
        public string cnpj { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        public string redirectUri { get; set; }
    }
}
