/*
 * Wraps the partner's checkout REST API behind one RestSharp client built from the configured base
 * URL. Auth posts the configured credentials and returns the token response. CreateCheckout sends
 * a checkout request signed with that token and returns only the checkout URL, so callers must
 * call Auth first and pass its token in. Both methods time the HTTP call and log an event on
 * success. On failure they log the status and content under a fresh GUID reference and throw an
 * exception whose message carries none of those details.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RestSharp;
using System;
using System.Diagnostics;
using static RalsaZo.Business.Partners.PagaLeve.PagaLeveApi;

namespace RalsaZo.Business.Partners.PagaLeve
{
    using Configuration = RalsaZo.Library.Configuration;
    public class PagaLeveApiClient
    {
        private RestClient restClient;
        private ILogger logger;
        public PagaLeveApiClient(ILogger logger)
        {
            this.logger = logger;
            var options = new RestClientOptions(Configuration.GetString("PagaLeve:ApiUrl"));
            options.MaxTimeout = -1;
            restClient = new RestClient(options);
        }

        internal AuthResponse Auth()
        {
            string urlMethod = $"v1/authentication";
            var restRequest = new RestRequest(urlMethod, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            // The same prefix is used in both the success and the error log entries, so both
            // outcomes of one endpoint can be matched in the log.
            string trace = $"PagaLeve -- {urlMethod} -- {restRequest.Method.ToString()}";
            var bodyObject = new
            {
                email = Configuration.GetString("PagaLeve:Username"),
                password = Configuration.GetString("PagaLeve:Password")
            };

            restRequest.AddJsonBody(bodyObject, "application/json");
            // The stopwatch starts right before Execute, so the logged elapsed time covers only
            // the HTTP round trip.
            var stopwatch = Stopwatch.StartNew();
            var authResponse = restClient.Execute<AuthResponse>(restRequest);

            // IsSuccessful is false both for transport errors, where ErrorException is set, and
            // for non-success status codes, where the status and Content show what the API
            // returned.
            if (!authResponse.IsSuccessful)
            {
                // The same GUID appears in the log title and in the detail text, so one failure
                // can be found from either.
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(authResponse.ErrorException, $"{trace} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {authResponse.StatusCode}; Content: {authResponse.Content}",
                    System.Reflection.MethodInfo.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                // The message is generic; the status code and body for diagnosis exist only in the
                // logged entry with the ErrorRef.
                throw new Exception("Erro no retorno da autenticação da API - PagaLeve");
            }

            logger.WriteEvent($"{trace} -- OK", $"StatusCode: {authResponse.StatusCode}",
                    System.Reflection.MethodInfo.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

            return authResponse.Data;
        }

        internal string CreateCheckout(CheckoutRequest checkoutRequest, string token)
        {
            string urlMethod = $"v1/checkouts";
            var restRequest = new RestRequest(urlMethod, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            // A new key is generated on every call, so calling this method again counts as a new
            // request rather than a repeat of the last one.
            restRequest.AddHeader("Idempotency-Key", Guid.NewGuid());
            restRequest.AddHeader("Subsidiary-Id", Configuration.GetString("PagaLeve:SubsidiaryId"));
            string trace = $"PagaLeve -- {urlMethod} -- {restRequest.Method.ToString()}";

            // The token from Auth is attached to the request as a bearer token.
            var authenticator = new RestSharp.Authenticators.JwtAuthenticator(token);
            restRequest.Authenticator = authenticator;
            restRequest.AddJsonBody(checkoutRequest, "application/json");
            var stopwatch = Stopwatch.StartNew();
            var checkoutResponse = restClient.Execute<CheckoutResponse>(restRequest);

            if (!checkoutResponse.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(checkoutResponse.ErrorException, $"{trace} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {checkoutResponse.StatusCode}; Content: {checkoutResponse.Content}",
                    System.Reflection.MethodInfo.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

                throw new Exception("Erro na ciração do checkout - PagaLeve");
            }

            logger.WriteEvent($"{trace} -- OK", $"StatusCode: {checkoutResponse.StatusCode}; Content: {checkoutResponse.Content}",
                    System.Reflection.MethodInfo.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

            // Only the checkout URL is passed back; the rest of the deserialized response is
            // dropped.
            return checkoutResponse.Data.checkout_url;
        }
    }
}
