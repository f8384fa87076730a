/*
 * Request and response shapes for an OAuth code flow: the client and redirect URI, the returned
 * redirect URI, then the grant type with its code.
 */
namespace RalsaZo.Models.Partners.Vr
{
    public class OAuthRequest
    {
        public string client_id { get; set; }
        public string redirect_uri { get; set; }
    }

    public class OAuthResponse
    {
        public string redirect_uri { get; set; }
    }

    public class AcessTokenRequest
    {
        public string grant_type { get; set; }
        public string code { get; set; }
    }
}
