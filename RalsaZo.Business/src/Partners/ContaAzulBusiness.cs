/*
 * Obtains OAuth 2.0 tokens from the partner's token endpoint, either by trading an authorization
 * code or by redeeming a refresh token. The RestSharp client is built once with the token URL as
 * its base address. Both methods post a form body to it with an empty resource path and
 * authenticate the application with HTTP Basic credentials read from configuration. Responses that
 * are not successful are logged and then raised as an exception carrying the response body.
 */
using System;
using System.Text;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.ContaAzul;
using RalsaZo.Erp.Interfaces.Logging;
using RestSharp;
using System.Net;
using System.Reflection;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners
{
    public class ContaAzulBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private RestClient Client = null;

        private readonly string ApplicationClientID = RalsaZo.Library.Configuration.GetString("ContaAzul:ApplicationClientID", "YOUR_CLIENT_ID");
        private readonly string ApplicationClientSecret = RalsaZo.Library.Configuration.GetString("ContaAzul:ApplicationClientSecret", "YOUR_CLIENT_SECRET");
        /// <summary>
        /// Sent as redirect_uri in the code exchange. OAuth 2.0 requires it to match the redirect
        /// URI used in the authorization request that issued the code.
        /// </summary>
        private string RedirectURL = "https://partners.example/3thpart.html";

        public ContaAzulBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            var options = new RestClientOptions("https://api.contaazul.com/oauth2/token")
            {
                MaxTimeout = -1,
            };
            this.Client = new RestClient(options);
        }

        /// <summary>
        /// Authorization-code grant: userCode is the code delivered to the redirect page after the
        /// user consents, and the result carries the issued tokens.
        /// </summary>
        public OAuthTokenResponse GetTokens(string userCode)
        {
            RestRequest request = new RestRequest("", Method.Post);

            request.AddHeader("content-type", "application/x-www-form-urlencoded");
            // The Basic value is the base64 of "clientId:clientSecret" encoded as ASCII, so any
            // non-ASCII character in either value is replaced before encoding.
            request.AddHeader("Authorization", "Basic " + System.Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(ApplicationClientID + ":" + ApplicationClientSecret)));

            request.AddParameter("grant_type", "authorization_code");
            request.AddParameter("redirect_uri", RedirectURL);
            request.AddParameter("code", userCode);

            RestResponse<OAuthTokenResponse> response = Client.Execute<OAuthTokenResponse>(request);

            if (!response.IsSuccessful)
            {
                logger.WriteError(null, $"Conta Azul: Oauth Get Token", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod());
                // Callers receive the server's error body as the exception message, after the same
                // body has been logged.
                throw new Exception(response.Content);
            }

            logger.WriteMessage("Conta Azul: Oauth Get Token", response.Data.ToString(), MethodBase.GetCurrentMethod());
            return response.Data;

        }
        /// <summary>
        /// Refresh-token grant: sends no redirect URI, only a refresh token taken from an earlier
        /// GetTokens or RefreshTokens result.
        /// </summary>
        public OAuthTokenResponse RefreshTokens(string refreshToken)
        {
            RestRequest request = new RestRequest("", Method.Post);

            request.AddHeader("content-type", "application/x-www-form-urlencoded");
            request.AddHeader("Authorization", "Basic " + System.Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(ApplicationClientID + ":" + ApplicationClientSecret)));

            request.AddParameter("grant_type", "refresh_token");
            request.AddParameter("refresh_token", refreshToken);

            RestResponse<OAuthTokenResponse> response = Client.Execute<OAuthTokenResponse>(request);

            if (!response.IsSuccessful)
            {
                logger.WriteError(null, $"Conta Azul: Oauth Refresh Token", JsonHelper.Serialize(response.Content), MethodBase.GetCurrentMethod());
                throw new Exception(response.Content);
            }

            logger.WriteMessage("Conta Azul: Oauth Refresh Token", response.Data.ToString(), MethodBase.GetCurrentMethod());
            return response.Data;

        }
    }
}
