/*
 * Credential shapes: GoogleApplication holds only a client ID, while GoogleConfiguration adds a
 * client secret and refresh token and is extended by the merchant configuration.
 */
using RalsaZo.Models.Partners.Google.Adwords;

namespace RalsaZo.Models.Partners.Google
{
    public class GoogleApplication
    {
        public string ClientID { get; set; }
    }

    public class GoogleConfiguration
    {
        public string ClientID { get; set; }

        public string ClientSecret { get; set; }

        public string RefreshToken { get; set; }
    }
}
