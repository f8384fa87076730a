/*
 * Calls a registration web service over REST to check a domain and to change the domain of the
 * current install. The constructor reads the service base URL and bearer token from configuration.
 * Each call builds a RestClient with JSON and Authorization headers, logs the response and
 * deserializes it. A successful domain change is followed by deleting two Redis cache entries for
 * the client, so install data is read again afterwards.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Register;
using RalsaZo.Utils;
using RestSharp;
using System;

namespace RalsaZo.Business.General
{
    using Configuration = RalsaZo.Library.Configuration;

    public class DomainBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        /// <summary>
        /// The base URL and token are read once per instance, from the ApiRegisterUrl and
        /// ServiceAuthToken settings.
        /// </summary>
        private readonly string baseUrl;
        private readonly string authServiceToken;

        public DomainBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            baseUrl = Configuration.GetString("ApiRegisterUrl");
            authServiceToken = Configuration.GetString("ServiceAuthToken");
        }

        public CheckDomainResponse CheckDomain(string domain)
        {
            CheckDomainResponse result;

            var restClient = new RestClient(new Uri(baseUrl));
            restClient.AddDefaultHeader("Content-Type", "application/json");
            restClient.AddDefaultHeader("Authorization", $"Bearer {authServiceToken}");
            // The domain is escaped so it stays a single path segment; "my shop" is sent as
            // "my%20shop".
            var request = new RestRequest($"/v1/domains/{Uri.EscapeDataString(domain)}", Method.Get);
            var response = restClient.Execute(request);

            if (!response.IsSuccessful)
            {
                logger.WriteError(null, "Register: CheckDomain", JsonHelper.Serialize(response.Content), System.Reflection.MethodBase.GetCurrentMethod());

                // An empty body or an HTML page containing DOCTYPE cannot be read as JSON, so an
                // invalid result with a fixed message is built instead. Any other error body is
                // deserialized and returned the same way as a success.
                if (response.Content == null || response.Content.Contains("DOCTYPE"))
                    return new CheckDomainResponse { domain = domain, message = "Domínio Inválido", valid = false };

                result = JsonHelper.Deserialize<CheckDomainResponse>(response.Content);
                return result;
            }

            result = JsonHelper.Deserialize<CheckDomainResponse>(response.Content);
            logger.WriteMessage("Register: CheckDomain", response.Content, System.Reflection.MethodBase.GetCurrentMethod());
            return result;
        }

        public ChangeDomainResponse ChangeDomain(string domain)
        {
            // The cache is cleared only after DomainUpdate returns, because a failed update throws
            // first.
            var response = DomainUpdate(domain);
            ClearCacheInstall();
            return response;
        }

        private ChangeDomainResponse DomainUpdate(string domain)
        {
            ChangeDomainResponse result;

            // The request body carries the new domain together with this install's Token.
            var changeDomainRequest = new
            {
                domain = domain,
                userInstallToken = installAttributes.Token
            };

            var bodyObj = JsonHelper.Serialize(changeDomainRequest, true);
            logger.WriteMessage("Register: ChangeDomain", domain, System.Reflection.MethodBase.GetCurrentMethod());

            var restClient = new RestClient(new Uri(baseUrl));
            restClient.AddDefaultHeader("Content-Type", "application/json");
            restClient.AddDefaultHeader("Authorization", $"Bearer {authServiceToken}");
            var request = new RestRequest("/v1/domains/change", Method.Post);
            request.AddParameter("text/json", bodyObj, ParameterType.RequestBody);
            var response = restClient.Execute(request);

            if (!response.IsSuccessful)
            {
                logger.WriteError(null, "Register: ChangeDomain", JsonHelper.Serialize(response.Content), System.Reflection.MethodBase.GetCurrentMethod());
                // A failed update throws with the response body as its message, so callers get no
                // result object in that case.
                throw new Exception(response.Content);
            }

            result = JsonHelper.Deserialize<ChangeDomainResponse>(response.Content);
            logger.WriteMessage("Register: ChangeDomain", response.Content, System.Reflection.MethodBase.GetCurrentMethod());
            return result;
        }

        private void ClearCacheInstall()
        {
            // Removes the summary and basic install data cached under this client's id.
            RedisHelper.DeleteCache(this.logger, $"InstallSummaryInfo_{installAttributes.ClientId}");
            RedisHelper.DeleteCache(this.logger, $"InstallBasicData_{this.installAttributes.ClientId}");
        }

    }
}
