/*
 * Posts document-creation requests to the signing service's REST API at the base URL read from
 * configuration. CreateDocumentUpload serialises the request and sends it with the API token as a
 * query parameter. It times the call and logs either an error with a fresh GUID reference or a
 * success event with status and body. In both cases it returns response.Data without throwing, so
 * callers learn of a failure only through that value.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Partners.ZapSign;
using RalsaZo.Utils;
using RestSharp;
using RestSharp.Authenticators;

namespace RalsaZo.Business.Partners.ZapSign
{
    public class ZapSignApiClient
    {
        private RestClient restClient;
        private ILogger logger;
        /// <summary>
        /// Sent as the api_token query parameter of every request.
        /// </summary>
        private const string API_TOKEN = "YOUR_ZAPSIGN_API_TOKEN";

        public ZapSignApiClient(ILogger logger)
        {
            this.logger = logger;
            this.restClient = new RestClient(RalsaZo.Library.Configuration.GetString("ZapSign:Url"));
            this.restClient.AddDefaultHeader("Content-Type", "application/json");
        }

        public Doc CreateDocumentUpload(DocCreate request)
        {
            string resource = "/v1/docs/";
            RestRequest apiRequest = new RestRequest(resource, Method.Post);
            apiRequest.AddQueryParameter("api_token", API_TOKEN);
            string logDescription = $"ZapSign -- {resource} -- {apiRequest.Method.ToString()}";
            
            string contentBodyStr = JsonHelper.Serialize(request);
            apiRequest.AddJsonBody(contentBodyStr);
            // Only the body length is written to the event log; the body carries the base64 PDF and
            // signer details.
            logger.WriteEvent($"{logDescription} -- Request", $"Content length: {contentBodyStr.Length}");
            
            Stopwatch stopwatch = Stopwatch.StartNew();
            RestResponse<Doc> response = this.restClient.Execute<Doc>(apiRequest);
            if (!response.IsSuccessful)
            {
                // The same GUID goes into both the error title and the details, so one log entry
                // can be matched to a reported reference.
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, $"{logDescription} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                        MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{logDescription} -- OK",
                    $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), stopwatch.ElapsedMilliseconds);

            return response.Data;
        }
    }
}
