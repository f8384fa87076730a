/*
 * Request to move an installation to a new domain, with an email and an auth token. The response
 * adds nothing to BaseResponse.
 */
namespace RalsaZo.Models.Register.Api
{
    public class ChangeDomainRequest
    {
        public string newDomain { get; set; }
        public string email { get; set; }
        public int installID { get; set; }
        public string authToken { get; set; }
    }

    public class ChangeDomainResponse : BaseResponse
    {

    }
}
