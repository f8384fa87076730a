/*
 * Token result of an authorization: access and refresh tokens, token type, scope, and expires_in
 * as an integer.
 */
namespace RalsaZo.Models.Partners.Justa
{
    public class AuthorizationResponse 
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public string refresh_token { get; set; }
        public int expires_in { get; set; }
        public string scope { get; set; }
    }
}
