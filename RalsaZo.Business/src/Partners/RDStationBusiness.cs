/*
 * Sends a conversion record for the current install to a function endpoint whose URL and bearer
 * token are read from configuration when the object is built. SendConversion builds a JSON body
 * with Type 3, the install's ClientId, the URL and the email, logs the request, runs it, and logs
 * the outcome with the elapsed milliseconds. Any exception raised inside the send, including the
 * one thrown for a non-200 status, is logged and not rethrown.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.RDStation;
using RestSharp;
using System;
using System.Net;
using System.Reflection;

namespace RalsaZo.Business.Partners
{

    public class RDStationBusiness
    {
        private ILogger logger;
        private InstallAttributes installAttributes;

        /// <summary>
        /// Both settings are read once in the constructor, so a configuration change only reaches
        /// instances created afterwards.
        /// </summary>
        private readonly string functionUrl;
        private readonly string functionKey;
        private const string logPrefix = "RDStation";

        public RDStationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            this.functionUrl = RalsaZo.Library.Configuration.GetString("RDStationMailLeadsFunctionUrl");
            this.functionKey = RalsaZo.Library.Configuration.GetString("ServiceAuthToken");
        }

        public void SendConversion(string upstoreUrl, string email, bool hasSignature)
        {
            // The try covers the whole send, so the exception thrown for a bad status is caught
            // below and logged a second time under a different title.
            try
            {
                // The JSON is built by string interpolation, with upstoreUrl and email
                // written as JSON strings by Newtonsoft. The hasSignature argument is not used.
                string content = $"{{\"Type\":3,\"InstallId\":{this.installAttributes.ClientId},\"Url\":{Newtonsoft.Json.JsonConvert.ToString(upstoreUrl ?? String.Empty)},\"Email\":{Newtonsoft.Json.JsonConvert.ToString(email ?? String.Empty)}}}";
                // MaxTimeout -1 removes the client timeout, so a hanging function blocks this
                // call.
                var client = new RestClient(new RestClientOptions(this.functionUrl) { MaxTimeout = -1 });
                var request = new RestRequest(String.Empty, Method.Post);
                request.AddHeader("Authorization", $"Bearer {this.functionKey}");
                request.AddBody(content, "application/json");

                var logFullPrefix = $"{RDStationBusiness.logPrefix} -- {this.functionUrl} -- {request.Method.ToString()}";
                this.logger.WriteEvent($"{logFullPrefix} -- Request", $"Content: {content}");
                // The stopwatch starts just before Execute, so the logged milliseconds cover the
                // HTTP call plus the status check.
                var requestTime = System.Diagnostics.Stopwatch.StartNew();
                RestResponse response = client.Execute(request);
                // Only HTTP 200 counts as success; other 2xx codes are logged as errors.
                if (!response.IsSuccessful || response.StatusCode != HttpStatusCode.OK)
                {
                    var errorRef = Guid.NewGuid().ToString();
                    this.logger.WriteError(response.ErrorException, $"{logFullPrefix} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), requestTime.ElapsedMilliseconds);
                    // The error reference in the message ties this exception to the log entry
                    // above.
                    throw new Exception($"RDStation ApiClient -- Erro ao enviar conversão -- ErrorRef:{errorRef}");
                }
                this.logger.WriteEvent($"{logFullPrefix} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), requestTime.ElapsedMilliseconds);


            }
            catch (Exception error)
            {
                // Callers get a normal return after any failure and cannot tell whether the
                // conversion was delivered.
                this.logger.WriteError(error, "Local RDStation Conversion", error.Message, MethodBase.GetCurrentMethod());
            }
        }
    }
}
