/*
 * Exchanges a Mercado Livre refresh token for a new token pair by posting a form-encoded
 * refresh_token grant with the application's client id and secret. Configuration is read once in
 * the constructor, and the single RestClient built there is reused by every RefreshTokens call on
 * the instance.
 */
using System;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.MercadoLivre;
using RalsaZo.Utils;
using RestSharp;

namespace RalsaZo.Business.Partners
{
    /// <summary>
    /// Refreshes the Mercado Livre OAuth2 tokens (refresh-token grant) with the application's
    /// client id and secret (settings MercadoLivre:ApplicationClientID/ApplicationClientSecret, as MercadoPagoBusiness reads them).
    /// </summary>
    public class MercadoLivreBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly RestClient client;
        private readonly string applicationClientID;
        private readonly string applicationClientSecret;

        public MercadoLivreBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.applicationClientID = RalsaZo.Library.Configuration.GetString("MercadoLivre:ApplicationClientID", "YOUR_CLIENT_ID", true);
            this.applicationClientSecret = RalsaZo.Library.Configuration.GetString("MercadoLivre:ApplicationClientSecret", "YOUR_CLIENT_SECRET", true);
            this.client = new RestClient(RalsaZo.Library.Configuration.GetString("MercadoLivre:TokenUrl", "https://api.mercadolibre.com/oauth/token", true));
        }

        public OAuthTokenResponse RefreshTokens(string refreshToken)
        {
            // The empty resource posts straight to the configured token URL.
            var request = new RestRequest("", Method.Post);
            request.AddHeader("content-type", "application/x-www-form-urlencoded");
            request.AddParameter("grant_type", "refresh_token");
            request.AddParameter("client_id", applicationClientID);
            request.AddParameter("client_secret", applicationClientSecret);
            // The refresh token is passed through without checks, so any rejection comes from the
            // API.
            request.AddParameter("refresh_token", refreshToken);

            var response = client.Execute<OAuthTokenResponse>(request);
            if (!response.IsSuccessful)
            {
                // A failed call logs the response body under the Mercado Livre refresh label and
                // throws with that same body as the message, so no partial token is returned.
                logger.WriteError(null, "Mercado Livre: Oauth Refresh Token", response.Content, MethodBase.GetCurrentMethod());
                throw new Exception(response.Content);
            }
            return response.Data;
        }
    }
}
