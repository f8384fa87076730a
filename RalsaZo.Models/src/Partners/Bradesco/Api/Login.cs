/*
 * Token reply: access token, token type and expires_in.
 */
namespace RalsaZo.Models.Partners.Bradesco.Api
{
    public class Login
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
    }
}
