/*
 * Stores six settings handed once to the constructor; the public setters let each be replaced
 * afterwards, for example swapping in a newer ApiToken.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    /// <summary>
    /// Where and as whom the Mercado Pago Point API is called.
    /// </summary>
    public class ApiConfig
    {
        /// <summary>
        /// No parameterless constructor exists, so every instance must be built with all six
        /// values, and none of them is checked for null.
        /// </summary>
        public ApiConfig(string apiUrl, string clientId, string clientSecret, string clientCode, bool isTestToken, ApiToken apiToken)
        {
            ApiUrl = apiUrl;
            ClientId = clientId;
            ClientSecret = clientSecret;
            ClientCode = clientCode;
            IsTestToken = isTestToken;
            ApiToken = apiToken;
        }

        public string ApiUrl { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string ClientCode { get; set; }
        public bool IsTestToken { get; set; }
        public ApiToken ApiToken { get; set; }
    }
}
