/*
 * Returns a request id and a nested data object that holds the signup URL.
 */
namespace RalsaZo.Models.Partners.LetsBank.SignUp
{
    public class SignupLinkResponse
    {
        public string requestId { get; set; }
        public SignupLinkResponseData data { get; set; }
    }

    public class SignupLinkResponseData
    {
        public string signupUrl { get; set; }
    }
}
