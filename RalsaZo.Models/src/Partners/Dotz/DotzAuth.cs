/*
 * Dotz authentication shapes plus Dotz configuration values. The response property names follow
 * the OAuth 2.0 token response fields.
 */
namespace RalsaZo.Models.Partners.Dotz
{
    public class DotzAuthRequest
    {
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }
        public string scope { get; set; }

        /// <summary>
        /// This is the only constructor, so every request is built with client ID, secret and scope
        /// together.
        /// </summary>
        public DotzAuthRequest(
            string clientID,
            string clientSecret,
            string scope)
        {
            this.ClientID = clientID;
            this.ClientSecret = clientSecret;
            this.scope = scope;
        }
    }

    public class DotzAuthResponse
    {
        public string access_token { get; set; }
        /// <summary>
        /// expires_in is a string here, so callers must parse it before using it as seconds.
        /// </summary>
        public string expires_in { get; set; }
        public string token_type { get; set; }
    }

    public class DotzConfiguration
    {
        public string ApiUrl { get; set; }
        public string ClientID { get; set; }
        public string ClientScret { get; set; }
        public string Scope { get; set; }
        public string OfferCode { get; set; }
        public int CurrencyConvertion { get; set; }
        public string ContractTermCode { get; set; }
    }
}
