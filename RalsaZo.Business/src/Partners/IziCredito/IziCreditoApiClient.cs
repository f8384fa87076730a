/*
 * Calls the IziCredito partner API over REST. It authenticates with configured credentials, caches
 * the returned bearer token in Redis per installation, and posts offer and selected-plan requests
 * with that token. AuthIziCredito is the only method that fetches a token, and it stores the token
 * through setCache. GetPromotionsApi authenticates on every call, while IziCreditoSendOffer only
 * reads the cached token, so it relies on an earlier authentication for the same installation id.
 */
using System;
using System.Net;
using System.Text;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.IziCredito;
using RalsaZo.Utils;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;

namespace RalsaZo.Business.Partners.IziCredito
{
    using Configuration = RalsaZo.Library.Configuration;
    public class IziCreditoApiClient
    {
        private ILogger logger;
        private RestClient restClientApiAuth;
        private RestClient restClientApi;
        /// <summary>
        /// Redis key template formatted with the installation id, so each installation keeps its
        /// own token; for installation 7 the key is IziCreditoToken_7.
        /// </summary>
        private const string CACHE_KEY_VALIDATIONIZICREDITO = "IziCreditoToken_{0}";

        private string ApiUserName;
        private string ApiPassword;
        private string ApiClientSecret;
        private string ApiUrl;


        public IziCreditoApiClient(ILogger logger)
        {
            this.logger = logger;

            // All four settings are read with throwIfNotFound set, and both clients are built from
            // them.
            this.ApiUserName = Configuration.GetString("IziCredito:ApiUserName", null, throwIfNotFound: true);
            this.ApiPassword = Configuration.GetString("IziCredito:ApiPassword", null, throwIfNotFound: true);
            this.ApiClientSecret = Configuration.GetString("IziCredito:ApiClientSecret", null, throwIfNotFound: true);
            this.ApiUrl = Configuration.GetString("IziCredito:ApiUrl", null, throwIfNotFound: true);

            // Both clients share ApiUrl. Only the auth client adds HTTP Basic credentials, so
            // calls made through restClientApi carry only the bearer header set on each request.
            this.restClientApiAuth = new RestClient(new RestClientOptions(ApiUrl) { Authenticator = new HttpBasicAuthenticator(ApiUserName, ApiPassword) });
            this.restClientApi = new RestClient(ApiUrl);



        }

        #region IZI CREDITO

        public GetPromotionsResponseApi GetPromotionsApi(IziCreditoOffer buildRequestIzi, int installid)
        {
            var auth = new IziCreditoAuthResponse();
            // Fetches a new token on every call, which also overwrites this installation's cached
            // token; the returned token is used directly instead of being read from the cache.
            auth = this.AuthIziCredito(installid);

            var resource = $"api/bnpl/offer";

            var request = new RestRequest(resource, Method.Post);

            var requestJson = JsonHelper.Serialize(buildRequestIzi, true, false, false);

            ////== AUTH REQUEST JSON ===//
            request.AddHeader("Authorization", "Bearer " + auth.token);
            request.AddJsonBody(requestJson, "application/json");

            RequestHelper.GetCurlCommand(request, ApiUrl + resource);

            var response = restClientApi.Execute<GetPromotionsResponseApi>(request);
            return JsonConvert.DeserializeObject<GetPromotionsResponseApi>(response.Content);
        }

        public IziCreditoAuthResponse AuthIziCredito(int installid)
        {

            var requestJason = new IziCreditoAuth();

            requestJason.username = this.ApiUserName;
            requestJason.password = this.ApiPassword;
            requestJason.client_secret = this.ApiClientSecret;

            var resource = $"/api/auth";
            var request = new RestRequest(resource, Method.Post);

            var requestJson = JsonHelper.Serialize(requestJason, true, false, false);
            request.AddJsonBody(requestJson, "application/json");

            var returnAuth = restClientApiAuth.Execute<IziCreditoAuthResponse>(request);
            // Caches the token for as long as expires_at allows, which is how IziCreditoSendOffer
            // later finds it.
            this.setCache(installid, returnAuth.Data.token, returnAuth.Data.expires_at);

            return returnAuth.Data;

        }

        public IziCreditoResponse IziCreditoSendOffer(IziCreditoProcessToJson iziCreditoProcessToJson, int installid)
        {
            var keyRedisInstall = String.Format(CACHE_KEY_VALIDATIONIZICREDITO, installid);
            // Nothing here authenticates. The token must already have been stored by
            // AuthIziCredito, either directly or through GetPromotionsApi, for the same installid
            // and must not have expired.
            var tokenValue = RedisHelper.GetCache<string>(this.logger, keyRedisInstall);
            try
            {
                IziCreditoResponse result = new IziCreditoResponse();
                var auth = new IziCreditoAuthResponse();

                var resource = $"api/bnpl/process";

                var request = new RestRequest(resource, Method.Post);

                var requestJson = JsonHelper.Serialize(iziCreditoProcessToJson, true, false, false);

                ////== AUTH REQUEST JSON ===//
                request.AddHeader("Authorization", "Bearer " + tokenValue);
                request.AddJsonBody(requestJson, "application/json");

                //TESTES LOCAIS
                RequestHelper.GetCurlCommand(request, ApiUrl + resource);

                var response = restClientApi.Execute<IziCreditoResponse>(request);

                // A missing body becomes an empty string, which Newtonsoft deserializes to null;
                // that falls back to an empty response, so the checks below never see null.
                result = JsonConvert.DeserializeObject<IziCreditoResponse>(response.Content ?? string.Empty) ?? new IziCreditoResponse();

                // Approval is checked before the status code, so an ApprovedFlag of 1 is returned
                // untouched whatever the status. Otherwise a 400 gets "Oferta invalida", and any
                // other status gets the generic partner message.
                if (result.ApprovedFlag == 1)
                {
                    return result;
                }
                else if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    result.Messenger = "Oferta invalida";

                    return result;
                }
                else
                {
                    result.Messenger = "Problema ao enviar plano selecionado para parceiro";

                    return result;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The time-to-live is expires_at, parsed as a date, minus the current local time. If
        /// expires_at is 30 minutes ahead, the entry lives 30 minutes.
        /// </summary>
        public void setCache(int installid, string token, string expires_at)
        {
            var dataAtual = DateTime.Now;
            TimeSpan timeDifference = DateTime.Parse(expires_at) - dataAtual;
            double intervalo = timeDifference.TotalMinutes;

            var keyRedisInstall = String.Format(CACHE_KEY_VALIDATIONIZICREDITO, installid);
            RedisHelper.SetCache(this.logger, keyRedisInstall, token, TimeSpan.FromMinutes(intervalo));
        }


        #endregion
    }
}
