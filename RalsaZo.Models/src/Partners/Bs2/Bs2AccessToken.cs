/*
 * Holds a token reply: access and refresh tokens, token type, scope and a whole-number expires_in.
 */
namespace RalsaZo.Models.Partners.Bs2
{
    public class Bs2AccessToken
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string refresh_token { get; set; }
        public string scope { get; set; }
    }
}
