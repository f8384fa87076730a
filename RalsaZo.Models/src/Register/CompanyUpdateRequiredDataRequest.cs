/*
 * Carries a company's email, phone, CNPJ and auth token as strings.
 */
namespace RalsaZo.Models.Register
{
    public class CompanyUpdateRequiredDataRequest
    {
        public string email { get; set; }
        public string phone { get; set; }
        public string cnpj { get; set; }
        public string authToken { get; set; }
    }
}
