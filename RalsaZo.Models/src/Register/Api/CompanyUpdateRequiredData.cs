/*
 * Request that supplies a company's email, phone and CNPJ with an auth token. Its response adds
 * nothing to BaseResponse.
 */
namespace RalsaZo.Models.Register.Api
{
    public class CompanyUpdateRequiredDataRequest
    {
        public string email { get; set; }
        public string phone { get; set; }
        public string cnpj { get; set; }
        public string authToken { get; set; }
    }
    public class CompanyUpdateRequiredDataResponse : BaseResponse
    {

    }
}
