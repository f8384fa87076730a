/*
 * Wraps the partner's REST endpoints for events, acknowledgments, product queries, product updates
 * and single orders on one RestClient built from the base URL and company token. Each public
 * method builds a RestRequest and executes it with typed deserialization. Any unsuccessful
 * response goes to LogError, which always throws. Otherwise the method logs the resource with the
 * response data and returns that data. Callers therefore get either deserialized data or an
 * Exception whose message carries the status and error details.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.MMC;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.Partners.MMC
{
    public class MeuMercadoEmCasaAPI : IMeuMercadoEmCasaAPI
    {
        private readonly string meuMercadoEmCasaApiUrl;
        private readonly RestClient restClient;
        private readonly ILogger logger;

        /// <summary>
        /// Content-Type and the Bearer Authorization header are added as client defaults, so every
        /// request sent through restClient carries the company token without each method adding it.
        /// </summary>
        public MeuMercadoEmCasaAPI(string meuMercadoEmCasaApiUrl, string meuMercadoEmCasaCompanyToken, ILogger logger)
        {
            this.meuMercadoEmCasaApiUrl = meuMercadoEmCasaApiUrl;
            this.logger = logger;
            restClient = new RestClient(meuMercadoEmCasaApiUrl);
            restClient.AddDefaultHeader("Content-Type", "application/json");
            restClient.AddDefaultHeader("Authorization", "Bearer " + meuMercadoEmCasaCompanyToken);
        }

        public IEnumerable<EventResponse> GetEvents()
        {
            var request = new RestRequest("/v1/events", Method.Get);

            var resp = restClient.Execute<IEnumerable<EventResponse>>(request);
            // An unsuccessful response never reaches the logging and return below, because
            // LogError throws.
            if (!resp.IsSuccessful)
                LogError(resp, "GetEvents");
            // Only successful calls reach this message; the returned events are joined with
            // commas, using each element's ToString, inside square brackets.
            logger.WriteMessage("MeuMercadoEmCasaAPI - GetEvents", request.Resource + ": [" + string.Join<EventResponse>(",", resp.Data) + "]", MethodInfo.GetCurrentMethod(), new long?());
            return resp.Data;
        }

        public GenericResponse PostEventKnowledgment(IEnumerable<EventKnowldgmentRequest> requests)
        {
            // The acknowledgment list passed in is sent as the JSON body of this request.
            var request = new RestRequest("/v1/events/knowledgment", Method.Post);
            request.AddJsonBody(requests);
            var resp = restClient.Execute<GenericResponse>(request);
            if (!resp.IsSuccessful)
                LogError(resp, "PostEventKnowledgment");

            logger.WriteMessage("MeuMercadoEmCasaAPI - PostEventKnowledgment", request.Resource + ": " + resp.Data, MethodInfo.GetCurrentMethod(), new long?());
            return resp.Data;
        }

        public IEnumerable<ProductQueryResponse> QueryProducts(string queryString)
        {
            // The query string argument is appended to the resource of the request.
            var resource = "/v1/products/query";
            // A null or empty queryString leaves the bare resource; otherwise a leading question
            // mark is added only when missing, so both "name=x" and "?name=x" become
            // "/v1/products/query?name=x".
            if (!string.IsNullOrEmpty(queryString))
                resource += queryString.StartsWith("?") ? queryString : "?" + queryString;
            var request = new RestRequest(resource, Method.Get);
            var resp = restClient.Execute<IEnumerable<ProductQueryResponse>>(request);
            if (!resp.IsSuccessful)
                LogError(resp, "QueryProducts");
            logger.WriteMessage("MeuMercadoEmCasaAPI - QueryProducts", request.Resource + ": [" + string.Join<ProductQueryResponse>(",", resp.Data) + "]", MethodInfo.GetCurrentMethod(), new long?());
            return resp.Data;
        }

        public IEnumerable<UpdateProductResponse> UpdateProducts(IEnumerable<UpdateProductRequest> request)
        {
            var restRequest = new RestRequest("/v1/products/update", Method.Post);
            restRequest.AddJsonBody(request);

            var resp = restClient.Execute<IEnumerable<UpdateProductResponse>>(restRequest);
            if (!resp.IsSuccessful)
                LogError(resp, "UpdateProducts");
            logger.WriteMessage("MeuMercadoEmCasaAPI - UpdateProducts", restRequest.Resource + ": [" + string.Join<UpdateProductResponse>(",", resp.Data) + "]", MethodInfo.GetCurrentMethod(), new long?());
            return resp.Data;
        }

        public Order GetOrderById(string orderId)
        {
            // orderId is concatenated into the path as given, so a null orderId requests
            // "/v1/orders/".
            var request = new RestRequest("/v1/orders/" + orderId, Method.Get);
            var resp = restClient.Execute<Order>(request);
            if (!resp.IsSuccessful)
                LogError(resp, "GetOrderById");
            logger.WriteMessage("MeuMercadoEmCasaAPI - GetOrderById", request.Resource + ": " + resp.Data, MethodInfo.GetCurrentMethod(), new long?());
            return resp.Data;
        }

        /// <summary>
        /// Builds a multi-line error text from the failed response and always ends by throwing it
        /// as an Exception, so it never returns to the caller; message names the calling operation.
        /// </summary>
        private void LogError(RestResponse response, string message)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine(string.Format("Error in {0} - Status Code: {1} Description: {2}", message, response.StatusCode, response.StatusDescription));

            if (!String.IsNullOrEmpty(response.ErrorMessage))
            {
                sb.Append("Error Message: ");
                sb.AppendLine(response.ErrorMessage);
            }

            // When there is a body, it is first read as a GenericErrorResponse to report its
            // status and title; if that deserialization throws, the raw body text is appended
            // instead.
            if (!string.IsNullOrEmpty(response.Content))
            {
                try
                {
                    var errResp = JsonHelper.Deserialize<GenericErrorResponse>(response.Content);
                    sb.Append(string.Format("Status: {0}  Description: {1}", errResp.status, errResp.title));
                }
                catch (Exception)
                {
                    sb.Append(response.Content);
                }
            }

            throw new Exception(sb.ToString());
        }
    }
}
