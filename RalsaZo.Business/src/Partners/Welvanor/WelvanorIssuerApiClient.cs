/*
 * Posts a certificate issuance request as JSON to the configured Welvanor issuer URL. It logs the
 * request body and the outcome with elapsed time and returns the IssueResponse that RestSharp
 * deserializes. An unsuccessful reply is logged with a GUID error reference and thrown as an
 * exception, so callers receive a response object only on success.
 */
using RalsaZo.Library;
using RalsaZo.Models.Partners.Welvanor;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Diagnostics;

namespace RalsaZo.Business.Partners.Welvanor
{
    using Configuration = RalsaZo.Library.Configuration;
    public class WelvanorIssuerApiClient
    {
        private RestClient restClient;
        private RalsaZo.Erp.Interfaces.Logging.ILogger logger;
        private string logPrefix = "WelvanorIssuer";

        /// <summary>
        /// Result codes of an issuance response (IssueResponse.code); a code of 0 or less means none yet.
        /// </summary>
        public enum IssueResposeCode
        {
            /// <summary>
            /// The value 1 is compared against IssueResponse.code by callers.
            /// </summary>
            Success = 1,
        }

        public WelvanorIssuerApiClient(RalsaZo.Erp.Interfaces.Logging.ILogger logger)
        {
            this.logger = logger;

            var options = new RestClientOptions(Configuration.GetString("Welvanor:IssuerUrl"))
            {
                MaxTimeout = -1
            };

            restClient = new RestClient(options);
        }

        public IssueResponse IssueCertificate(IssueRequest request)
        {
            // An empty resource path makes the POST go to the configured issuer URL itself, and
            // the log title shows an empty path.
            string url = string.Empty;
            var restRequest = new RestRequest(url)
            {
                Method = Method.Post
            };

            string logDescription = $"{this.logPrefix} -- {url} -- {restRequest.Method.ToString()}";

            restRequest.AddHeader("Content-Type", "application/json");
            // The request is serialized once, and that same string is both logged and sent as the
            // JSON body.
            string body = JsonHelper.Serialize(request, true, false, false);
            restRequest.AddJsonBody(body, "application/json");
            logger.WriteEvent($"{logDescription} -- Request", "Content: " + body);
            var timer = System.Diagnostics.Stopwatch.StartNew();
            // Execute<IssueResponse> deserializes the reply with RestSharp's own serializer rather
            // than JsonHelper.
            var response = restClient.Execute<IssueResponse>(restRequest);

            // Only IsSuccessful is checked, so any successful 2xx status is accepted, unlike the
            // 200-only check in WelvanorApiClient.
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logDescription} -- {"ErrorRef:" + errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);

                throw new Exception($"{this.logPrefix} -- Erro ao emitir/consultar certificado -- " + "ErrorRef:" + errorRef);
            }

            logger.WriteEvent($"{logDescription} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", System.Reflection.MethodBase.GetCurrentMethod(), timer.ElapsedMilliseconds);
            return response.Data;
        }
    }
}
