/*
 * Sends leads to the partner API over HTTP through one RestClient, which the constructor creates
 * with the base URL and two default headers: a JSON content type and a bearer token. PostLead
 * posts a single lead. Any unsuccessful response goes to LogError, which builds a message from the
 * status, the request and the body, then throws. Dispose releases the shared client.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Partners.MMC;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.Partners.MMC
{
    internal class MeuMercadoEmCasaMUPapi : IMeuMercadoEmCasaMUPapi, IDisposable
    {
        private readonly string meuMercadoEmCasaApiUrl;
        private readonly string meuMercadoEmCasaMUPtoken;

        /// <summary>
        /// Created once per instance and shared by every request, so each call carries the same
        /// default headers and the token stays fixed for the object's lifetime.
        /// </summary>
        private readonly RestClient restClient;
        private readonly ILogger logger;

        public MeuMercadoEmCasaMUPapi(string meuMercadoEmCasaApiUrl, string meuMercadoEmCasaMUPtoken, ILogger logger)
        {
            this.meuMercadoEmCasaApiUrl = meuMercadoEmCasaApiUrl;
            this.meuMercadoEmCasaMUPtoken = meuMercadoEmCasaMUPtoken;
            this.logger = logger;

            this.restClient = new RestClient(meuMercadoEmCasaApiUrl);
            this.restClient.AddDefaultHeader("Content-Type", "application/json");
            this.restClient.AddDefaultHeader("Authorization", "Bearer " + meuMercadoEmCasaMUPtoken);
        }

        public string PostLead(Lead lead)
        {
            var request = new RestRequest("/v1/lead/add", Method.Post);
            request.AddJsonBody(lead);

            // LogError always throws, so on a failed response the lead is not logged below and
            // nothing is returned; the caller gets an exception instead.
            var response = this.restClient.Execute(request);
            if (!response.IsSuccessful)
            {
                this.LogError(response, "PostLead", JsonHelper.Serialize(request));
            }

            logger.WriteMessage("MeuMercadoEmCasaMUPapi - PostLead", $"{request.Resource} Lead: {lead}", MethodInfo.GetCurrentMethod());

            // Returns the serialized request object, not anything read from the response.
            return JsonHelper.Serialize(request);
        }

        private void LogError(RestResponse response, string message, string jsonRequest)
        {
            var errorString = new StringBuilder();
            errorString.AppendLine($"Error in {message} - Status Code: {response.StatusCode} Description: {response.StatusDescription}");
            if (!string.IsNullOrEmpty(response.ErrorMessage))
            {
                errorString.Append("Error Message: ");
                errorString.AppendLine(response.ErrorMessage);
            }
            if (!string.IsNullOrEmpty(jsonRequest))
            {
                errorString.AppendLine($"Request: {jsonRequest}");
            }

            // The body is first read as a GenericErrorResponse to get its status and title; if
            // that parse throws, the raw body text is appended instead.
            if (!string.IsNullOrEmpty(response.Content))
            {
                try
                {
                    var error = response.Content.Deserialize<GenericErrorResponse>();
                    errorString.Append($"Status: {error.status}  Description: {error.title}");
                }
                catch
                {
                    errorString.Append(response.Content);
                }
            }
            // Reached on every call, so this method never returns normally and its name does not
            // describe what the caller sees.
            throw new Exception(errorString.ToString());
        }

        public void Dispose()
        {
            this.restClient?.Dispose();
        }
    }
}
