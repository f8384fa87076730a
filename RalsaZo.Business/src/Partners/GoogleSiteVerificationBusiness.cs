/*
 * Proves ownership of a website to Google Site Verification on behalf of the company. A refresh
 * token, either the caller's or the configured one, is exchanged for an OAuth access token. That
 * token is cached in the instance and attached as a Bearer header to every site verification
 * client. Verification tokens are looked up first in the company's partner configuration JSON;
 * only on a miss is the API called, and the result is appended and saved back. Verification tries
 * the FILE method and then the META method.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Google.SiteVerification;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.Partners
{
    public class GoogleSiteVerificationBusiness
    {
        /// <summary>
        /// Base address for the site verification API; each request below adds a relative resource
        /// to it.
        /// </summary>
        private const string GOOGLE_SITEVERIFICATION_API_BASE = "https://www.googleapis.com/siteVerification/v1";

        /// <summary>
        /// OAuth token endpoint. The grant type constant also serves as the form field name that
        /// carries the refresh token.
        /// </summary>
        private const string AUTHENTICATION_ENDPOINT_BASE = "https://www.googleapis.com/oauth2/v4";
        private const string AUTHENTICATION_ENDPOINT_METHOD = "token";
        private const string AUTHENTICATION_GRANT_TYPE = "refresh_token";

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly RalsaZo.Models.Partners.Google.GoogleConfiguration googleConfiguration;
        private readonly PartnersDataAccess partnersDataAccess;
        private readonly PartnersBusiness partnersBusiness;

        /// <summary>
        /// Holds the first access token obtained and is shared by all later calls on this instance.
        /// Once it is set, a different clientRefreshToken passed later no longer changes which
        /// token is sent.
        /// </summary>
        private string instanceAccessToken;

        /// <summary>
        /// Builds its own data access and partner business objects from the same install attributes
        /// and logger, so configuration reads and writes use this installation's context.
        /// </summary>
        public GoogleSiteVerificationBusiness(InstallAttributes installAttributes, ILogger logger, RalsaZo.Models.Partners.Google.GoogleConfiguration googleConfiguration)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.googleConfiguration = googleConfiguration;

            this.partnersDataAccess = new PartnersDataAccess(installAttributes, logger);
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);

        }

        /// <summary>
        /// Gets or reuses the access token before any request is built, so authentication failures
        /// throw here, before the site call is made.
        /// </summary>
        private RestSharp.RestClient GetGoogleSiteVerificationClient(string clientRefreshToken = null)
        {
            var client = new RestSharp.RestClient(GOOGLE_SITEVERIFICATION_API_BASE);
            var accessToken = GetGoogleSiteVerificationAccessToken(clientRefreshToken);
            client.AddDefaultHeader("Authorization", "Bearer " + accessToken);
            client.AddDefaultHeader("Content-Type", "application/json");
            client.AddDefaultHeader("Accept", "application/json");
            return client;
        }

        private string GetGoogleSiteVerificationAccessToken(string clientRefreshToken = null)
        {
            // Returns the cached token without any network call. A null or empty cache falls
            // through to a new token request.
            if (!string.IsNullOrEmpty(instanceAccessToken))
                return instanceAccessToken;

            var restClient = new RestSharp.RestClient(AUTHENTICATION_ENDPOINT_BASE);

            var restRequest = new RestSharp.RestRequest(AUTHENTICATION_ENDPOINT_METHOD, RestSharp.Method.Post);
            restRequest.AddParameter("grant_type", AUTHENTICATION_GRANT_TYPE);
            restRequest.AddParameter("client_id", googleConfiguration.ClientID);
            restRequest.AddParameter("client_secret", googleConfiguration.ClientSecret);
            // The field name comes out as "refresh_token". A caller-supplied refresh token takes
            // precedence over the one in the Google configuration.
            restRequest.AddParameter(AUTHENTICATION_GRANT_TYPE, clientRefreshToken ?? googleConfiguration.RefreshToken);

            // Logs only whether a client token was given, and the token itself is masked.
            logger.WriteMessage("Google Site Verification - Authentication - Request", $"client authentication: {!string.IsNullOrEmpty(clientRefreshToken)}; refresh_token: ***", MethodInfo.GetCurrentMethod());

            var sw = Stopwatch.StartNew();

            var response = restClient.Execute(restRequest);

            if (!response.IsSuccessful)
            {
                logger.WriteError(null, "Google Site Verification - Authentication - Error", $"Status Code: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod(), sw.ElapsedMilliseconds);
                // The thrown message carries only the status, while the response body is written
                // to the error log above.
                throw new InvalidOperationException($"A autenticação do Google Site Verification falhou retornando status [{response.StatusCode}] {response.StatusDescription}");
            }
            else
            {
                logger.WriteMessage("Google Site Verification - Authentication - Response", "Content length: " + (response.Content?.Length ?? 0), MethodInfo.GetCurrentMethod(), sw.ElapsedMilliseconds);

                // Deserializes to dynamic, so a missing access_token field yields null rather than
                // an error. Null is stored but not treated as cached, so the next call requests a
                // token again.
                var content = JsonHelper.Deserialize<dynamic>(response.Content);

                return instanceAccessToken = content?.access_token;
            }
        }

        public GoogleSiteVerificationToken GetSiteVerificationToken(string URL, VerificationMethods verificationMethod, string clientRefreshToken = null)
        {
            var businessConfig = this.GetSiteVerificationConfiguration();

            var verificationTokenInBusinessConfig = businessConfig?.Tokens?.FirstOrDefault(verificationToken => verificationToken.URL == URL && verificationToken.Method == verificationMethod);
            if (verificationTokenInBusinessConfig != null)
                return verificationTokenInBusinessConfig;

            var restClient = GetGoogleSiteVerificationClient(clientRefreshToken);

            // Posts to the "token" resource relative to the site verification base, with the JSON
            // body built below.
            var restRequest = new RestSharp.RestRequest(AUTHENTICATION_ENDPOINT_METHOD, RestSharp.Method.Post);

            var content = JsonHelper.Serialize(new
            {
                verificationMethod = verificationMethod.ToString(),
                site = new
                {
                    identifier = URL,
                    type = "SITE"
                }
            });

            // An empty parameter name with RequestBody type sends the serialized JSON as the raw
            // body.
            restRequest.AddParameter(string.Empty, content, RestSharp.ParameterType.RequestBody);

            logger.WriteMessage("Google Site Verification - Token - Request", $"Content: " + content, MethodInfo.GetCurrentMethod());

            var sw = Stopwatch.StartNew();

            var response = restClient.Execute(restRequest);

            logger.WriteMessage("Google Site Verification - Token - Response", $"Status Code: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod());

            if (!response.IsSuccessful)
                throw new InvalidOperationException($"A obtenção do token do Google Site Verification falhou retornando status [{response.StatusCode}] {response.StatusDescription}");

            var responseContent = JsonHelper.Deserialize<GoogleSiteVerificationToken>(response.Content);

            // The API response lacks the URL and method, so they are stamped here; without them
            // the lookup above would never match this entry on later calls.
            responseContent.URL = URL;
            responseContent.Method = verificationMethod;

            // The whole configuration, including previously cached tokens, is serialized and saved
            // again.
            businessConfig.Tokens.Add(responseContent);
            this.SaveSiteVerificationConfiguration(businessConfig);

            return responseContent;
        }

        public string GetVerificationTokenFileBase64(string verificationToken)
        {
            // For example, token "abc" produces the text "google-site-verification: abc", which is
            // UTF-8 encoded and passed to Parser.ToBase64.
            return Parser.ToBase64(Encoding.UTF8.GetBytes($"google-site-verification: {verificationToken}"));
        }

        /// <summary>
        /// Reports only whether the HTTP call succeeded; the response body is logged but not
        /// parsed. Token acquisition errors still throw.
        /// </summary>
        private bool Verify(string URL, VerificationMethods verificationMethod, string clientRefreshToken = null)
        {
            var restClient = GetGoogleSiteVerificationClient(clientRefreshToken);

            var restRequest = new RestSharp.RestRequest("webResource", RestSharp.Method.Post);

            var content = JsonHelper.Serialize(new
            {
                site = new
                {
                    identifier = URL,
                    type = "SITE"
                }
            });

            // The verification method travels in the query string while the site identifier goes
            // in the JSON body.
            restRequest.AddParameter("verificationMethod", verificationMethod.ToString(), RestSharp.ParameterType.QueryString);
            restRequest.AddParameter(string.Empty, content, RestSharp.ParameterType.RequestBody);

            logger.WriteMessage("Google Site Verification - Verify - Request", $"Verification Method: {verificationMethod}; Content: {content}", MethodInfo.GetCurrentMethod());

            var sw = Stopwatch.StartNew();

            var response = restClient.Execute(restRequest);

            logger.WriteMessage("Google Site Verification - Verify - Response", $"Status Code: {response.StatusCode}; Content: {response.Content}", MethodInfo.GetCurrentMethod());

            return response.IsSuccessful;
        }

        public bool GetWebsiteVerified(string URL, string clientRefreshToken = null)
        {
            // Short-circuit evaluation means META is only attempted when FILE fails, so a site
            // costs one or two verify calls.
            return Verify(URL, VerificationMethods.FILE, clientRefreshToken) ||
                   Verify(URL, VerificationMethods.META, clientRefreshToken);
        }

        public GoogleSiteVerificationConfiguration GetSiteVerificationConfiguration()
        {
            var companyPartnerConfig = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.GoogleSiteVerification);

            // A missing partner record or empty JSON yields a fresh default configuration instead
            // of null.
            if (string.IsNullOrEmpty(companyPartnerConfig?.ConfigJson))
                return new GoogleSiteVerificationConfiguration();
            else
                return JsonHelper.Deserialize<GoogleSiteVerificationConfiguration>(companyPartnerConfig.ConfigJson);
        }

        public void SaveSiteVerificationConfiguration(GoogleSiteVerificationConfiguration siteVerificationConfiguration)
        {
            var jsonConfig = JsonHelper.Serialize(siteVerificationConfiguration);

            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.GoogleSiteVerification, jsonConfig, null, true);
        }
    }
}
