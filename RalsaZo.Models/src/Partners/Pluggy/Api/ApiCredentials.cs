/*
 * Defines three Pluggy message shapes: a request with client ID and secret, a response with an API
 * key, and a response with an access token.
 */
namespace RalsaZo.Models.Partners.Pluggy.Api
{
  

    public class AuthRequest
    {
        public string clientId { get; set; }
        public string clientSecret { get; set; }
    }
    public class AuthResponse
    {
        public string apiKey { get; set; }
    }

    public class ConnectTokenResponse
    {
        public string accessToken { get; set; }
    }
}
