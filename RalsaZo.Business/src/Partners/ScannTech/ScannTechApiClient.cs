/*
 * Wraps the partner's REST API in three calls: one reads promotions and two post sales and daily
 * closings. The constructor reads the credentials and base URL from configuration once and builds
 * a shared RestClient. Each call then builds a request with the company ID in its path and logs
 * it. It executes the request through that client and throws a generic exception on failure.
 * Otherwise it logs the raw response content and returns the deserialized body.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Partners.ScannTech.Api;
using RalsaZo.Utils;
using RestSharp;
using System;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Partners.ScannTech
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Holds a single RestClient with basic authentication for all calls. Every request and
    /// response body is written to the event log.
    /// </summary>
    public class ScannTechApiClient
    {        
        // services                       
        private ILogger logger;
        // attributes                
        RestClient restClientApi;
        /// <summary>
        /// Filled once in the constructor and used only to build the basic authenticator, so
        /// changing credentials in configuration needs a new instance.
        /// </summary>
        string ApiUserName;
        string ApiPassword;

        public ScannTechApiClient(ILogger logger)
        {
            this.logger = logger;
            ApiUserName = Configuration.GetString("ScannTech:ApiUserName");
            ApiPassword = Configuration.GetString("ScannTech:ApiPassword");
            // The base URL key "ScannTech:ApilUrl" is read here and again in each method for the
            // curl log; both reads use the same key, so the logged command targets the URL the
            // client was built with only while that setting is unchanged.
            restClientApi = new RestClient(new RestClientOptions(Configuration.GetString("ScannTech:ApilUrl")) { Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(ApiUserName, ApiPassword) });
        }

        /// <summary>
        /// The company ID goes straight into the path, and the returned object is RestSharp's
        /// deserialized Data for a successful response.
        /// </summary>
        public GetPromotionsResponseApi GetPromotionsApi(int scannTechCompanyID)
        {
            // The store path segment is fixed at 1, and only promotions in the ACEPTADA state are
            // requested.
            var request = new RestRequest($"pmkt-rest-api/minoristas/{scannTechCompanyID}/locales/1/promocionesConLimitePorTicket?estado=ACEPTADA", Method.Get);
            // The request is logged as an equivalent curl command against the configured base URL.
            var curlCommmand = RequestHelper.GetCurlCommand(request, Configuration.GetString("ScannTech:ApilUrl"));
            logger.WriteEvent(string.Format("ScannTech - GetPromotionsApiRequest -- {0}", curlCommmand), null, System.Reflection.MethodBase.GetCurrentMethod());
            var response = restClientApi.Execute<GetPromotionsResponseApi>(request);
            // RestSharp sets IsSuccessful false both for a non-2xx status and for a request that
            // did not complete, in which case Content may be empty in the error log.
            if (!response.IsSuccessful)
            {
                // The caller receives only this fixed message; the status and body returned by the
                // partner reach the error log, not the exception.
                var exception = new Exception("Erro ao comunicar com os serviços da ScannTech.");
                logger.WriteError(exception, string.Format("ScannTech Error - GetPromotionsApi -- {0}", response.Content), null, System.Reflection.MethodBase.GetCurrentMethod());
                throw exception;
            }
            logger.WriteEvent(string.Format("ScannTech - GetPromotionsApiResponse -- {0}", response.Content), null, System.Reflection.MethodBase.GetCurrentMethod());
            var responseData = response.Data;
            return responseData;
        }

        public SendSalesResponseApi SendSalesApi(SendSalesRequestApi request, int scannTechCompanyID)
        {
            // The register path segment is fixed at 9 for sales, while daily closings use register
            // 1.
            var restRequest = new RestRequest($"api-minoristas/api/v2/minoristas/{scannTechCompanyID}/locales/1/cajas/9/movimientos/lotes", Method.Post);
            // Both version headers are fixed at "1.0.0" and are sent the same way on sales and
            // daily closings.
            restRequest.AddHeader("pdv-version", "1.0.0");
            restRequest.AddHeader("backEnd-version", "1.0.0");
            // The endpoint takes a batch, so the single movement is wrapped in a one-element list
            // before serialization.
            var ss = JsonHelper.Serialize(new System.Collections.Generic.List<Movimiento> { request.movimiento }, true);
            // The body is already a JSON string from JsonHelper, so it is sent as produced rather
            // than being serialized again by RestSharp.
            restRequest.AddJsonBody(ss, "application/json");
            var curlCommmand = RequestHelper.GetCurlCommand(restRequest, Configuration.GetString("ScannTech:ApilUrl"));
            logger.WriteEvent(string.Format("ScannTech - SendSalesApiRequest -- {0}", curlCommmand), null, System.Reflection.MethodBase.GetCurrentMethod());
            var response = restClientApi.Execute<SendSalesResponseApi>(restRequest);
            if (!response.IsSuccessful)
            {
                var exception = new Exception("Erro ao comunicar com os serviços da ScannTech.");
                logger.WriteError(exception, string.Format("ScannTech Error - SendSalesApi -- {0}", response.Content), null, System.Reflection.MethodBase.GetCurrentMethod());
                throw exception;
            }
            logger.WriteEvent(string.Format("ScannTech - SendSalesApiResponse -- {0}", response.Content), null, System.Reflection.MethodBase.GetCurrentMethod());
            // The response body is returned without any check of its contents, so a successful
            // call with an unexpected body can yield a null or partly filled result.
            return response.Data;
        }

        public SendDailyResultsResponseApi SendDailyResultsApi(SendDailyResultsRequestApi request, int scannTechCompanyID)
        {
            var restRequest = new RestRequest($"api-minoristas/api/v2/minoristas/{scannTechCompanyID}/locales/1/cajas/1/cierresDiarios", Method.Post);
            restRequest.AddHeader("pdv-version", "1.0.0");
            restRequest.AddHeader("backEnd-version", "1.0.0");
            // Unlike sales, the closing object is serialized as it is, without being wrapped in a
            // list.
            var ss = JsonHelper.Serialize(request.cierresDiarios, true);
            restRequest.AddJsonBody(ss, "application/json");
            var curlCommmand = RequestHelper.GetCurlCommand(restRequest, Configuration.GetString("ScannTech:ApilUrl"));
            logger.WriteEvent(string.Format("ScannTech - SendDailyResultsApiRequest -- {0}", curlCommmand), null, System.Reflection.MethodBase.GetCurrentMethod());
            var response = restClientApi.Execute<SendDailyResultsResponseApi>(restRequest);
            // Failure handling matches the other calls, so a failed closing is logged and raised
            // as the same generic exception.
            if (!response.IsSuccessful)
            {
                var exception = new Exception("Erro ao comunicar com os serviços da ScannTech.");
                logger.WriteError(exception, string.Format("ScannTech Error - SendDailyResultsApi -- {0}", response.Content), null, System.Reflection.MethodBase.GetCurrentMethod());
                throw exception;
            }
            // This log label reads "SendSalesApiResponse" although the response comes from daily
            // results; anyone searching the logs needs to know this.
            logger.WriteEvent(string.Format("ScannTech - SendSalesApiResponse -- {0}", response.Content), null, System.Reflection.MethodBase.GetCurrentMethod());
            return response.Data;
        }
    }
}
