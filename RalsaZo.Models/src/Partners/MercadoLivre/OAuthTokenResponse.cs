/*
 * Holds the refresh_token and access_token strings from a token reply.
 */
namespace RalsaZo.Models.Partners.MercadoLivre
{
    public class OAuthTokenResponse
    {
        public string refresh_token { get; set; }
        public string access_token { get; set; }
    }
}
