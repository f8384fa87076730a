/*
 * Wraps a partner HTTP service behind two RestSharp clients, one for retailer endpoints and one
 * for a transaction API, both built from configuration keys in the constructor. Every public
 * method takes the same path: it serializes the request with JsonHelper, logs the body, times the
 * call with a Stopwatch and executes it synchronously. It then logs either an error tagged with a
 * fresh GUID reference or a success event. Unsuccessful responses are reported through the return
 * value: a parsed body, a synthesized object, a null or a false Success flag, depending on the
 * method. Fields are set only in the constructor, so the methods share no per-call state and can
 * be called in any order.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Partners.SuperTroco.Api;
using RalsaZo.Utils;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace RalsaZo.Business.Partners.SuperTroco
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Credentials and base URLs are read only in the constructor, so configuration changes reach
    /// only instances created afterwards.
    /// </summary>
    public class SuperTrocoApiClient
    {
        ILogger logger;
        /// <summary>
        /// Client for the retailer endpoints (/retailers and /retailers/webhook), used by
        /// CreateSettlement and Webhook.
        /// </summary>
        RestClient restClientRetail;
        /// <summary>
        /// Client whose base URL is itself the endpoint for the five *Api methods, since they all
        /// post to an empty resource.
        /// </summary>
        RestClient restClientApi;
        string RetailUserName;
        string RetailPassword;
        string ApiUserName;
        string ApiPassword;

        /// <summary>
        /// Both clients use HTTP Basic authentication, each with its own user name and password;
        /// the retail client also carries gateway headers attached to every request it sends.
        /// </summary>
        public SuperTrocoApiClient(ILogger logger)
        {
            this.logger = logger;
            RetailUserName = Configuration.GetString("SuperTroco:RetailUserName");
            RetailPassword = Configuration.GetString("SuperTroco:RetailPassword");

            restClientRetail = new RestClient(new RestClientOptions(Configuration.GetString("SuperTroco:RetailUrl")) { Authenticator = new HttpBasicAuthenticator(RetailUserName, RetailPassword) });

            // The timestamp is computed once here, in local time and the current culture's format,
            // so every request from this instance repeats the construction time rather than the
            // send time.
            restClientRetail.AddDefaultHeader("X-Gateway-Timestamp", DateTime.Now.ToString());
            // Base64 of "user:password" encoded as ISO-8859-1, built from the same pair the Basic
            // authenticator uses; for example user "a" and password "b" give "a:b" and the header
            // value "YTpi".
            restClientRetail.AddDefaultHeader("X-Gateway-HashAuth", Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(RetailUserName + ":" + RetailPassword)));
            restClientRetail.AddDefaultHeader("Content-Type", "application/json");

            ApiUserName = Configuration.GetString("SuperTroco:ApiUserName");
            ApiPassword = Configuration.GetString("SuperTroco:ApiPassword");

            // No gateway headers are added to this client, only Basic authentication and the
            // content type.
            restClientApi = new RestClient(new RestClientOptions(Configuration.GetString("SuperTroco:ApilUrl")) { Authenticator = new HttpBasicAuthenticator(ApiUserName, ApiPassword) });
            restClientApi.AddDefaultHeader("Content-Type", "application/json");
        }

        /// <summary>
        /// Posts the settlement to /retailers through the retail client. On failure it still
        /// returns an object: the parsed body when it carries a non-empty code, or else a
        /// synthesized response with code "401" and the raw response text as its message.
        /// </summary>
        public CreateSettlementResponseApi CreateSettlement(CreateSettlementRequestApi request)
        {
            var resource = string.Format("/retailers");

            var restRequest = new RestRequest(resource, Method.Post);
            // Produces a log label such as "SuperTroco -- /retailers -- Post", using the resource
            // path where the other methods use their own method name.
            var serviceName = $"SuperTroco -- {resource} -- {restRequest.Method.ToString()}";

            var content = JsonHelper.Serialize(request);
            // The body is already a JSON string, so it is passed as a string with an explicit
            // content type rather than as an object for RestSharp to serialize.
            restRequest.AddJsonBody(content, "application/json");

            logger.WriteEvent(serviceName + " -- Request", "Content: " + content);

            // The stopwatch starts after the request log, so the logged elapsed milliseconds cover
            // the HTTP call and the handling of its response.
            var sw = Stopwatch.StartNew();
            var response = restClientRetail.Execute<CreateSettlementResponseApi>(restRequest);

            // IsSuccessful is false both for non-2xx status codes and for transport failures with
            // no status; in the latter case ErrorException holds the cause.
            if (!response.IsSuccessful)
            {
                // A new GUID ties the error entry's title to its detail text, so a single failed
                // call can be found in the logs.
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, serviceName + " -- ErrorRef:" + errorRef, $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                // A failure body that deserialized with a partner code is passed through, so
                // callers see the partner's own code and message.
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                {
                    return response.Data;
                }
                else
                {
                    return new CreateSettlementResponseApi
                    {
                        code = "401",
                        message = response.Content
                    };
                }
            }

            // For successful calls, the status and raw content are logged together with the
            // elapsed time and the calling method.
            logger.WriteEvent(serviceName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Posts to the API client's base URL. On failure the deserialized error body is returned
        /// when there is one; otherwise the method goes on to return response.Data, which is then
        /// null.
        /// </summary>
        public AuthenticResponseApi AuthenticApi(AuthenticRequestApi request)
        {
            // An empty resource sends the request to the configured base URL without any path
            // appended.
            var restRequest = new RestRequest(string.Format(""), Method.Post);

            var serviceName = $"SuperTroco -- {nameof(AuthenticApi)} -- {restRequest.Method.ToString()}";

            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content, "application/json");

            logger.WriteEvent(serviceName + " -- Request", "Content: " + content);

            var sw = Stopwatch.StartNew();
            // Execute<T> deserializes the body into T when it can; Data is null when the body is
            // empty or cannot be parsed.
            var response = restClientApi.Execute<AuthenticResponseApi>(restRequest);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, serviceName + " -- ErrorRef:" + errorRef, $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                if (response.Data != null)
                {
                    return response.Data;
                }
            }

            logger.WriteEvent(serviceName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Same flow as AuthenticApi against the same base URL, differing only in the request and
        /// response types, so the JSON body is what distinguishes the operation.
        /// </summary>
        public CancelResponseApi CancelApi(CancelRequestApi request)
        {
            var restRequest = new RestRequest(string.Format(""), Method.Post);

            var serviceName = $"SuperTroco -- {nameof(CancelApi)} -- {restRequest.Method.ToString()}";

            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content, "application/json");

            logger.WriteEvent(serviceName + " -- Request", "Content: " + content);

            var sw = Stopwatch.StartNew();
            var response = restClientApi.Execute<CancelResponseApi>(restRequest);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, serviceName + " -- ErrorRef:" + errorRef, $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                if (response.Data != null)
                {
                    return response.Data;
                }
            }

            logger.WriteEvent(serviceName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Same flow as AuthenticApi with pre-sale types; a failed call with no parseable body
        /// yields null, so callers must check for it.
        /// </summary>
        public PreSaleResponseApi PreSaleApi(PreSaleRequestApi request)
        {
            var restRequest = new RestRequest(string.Format(""), Method.Post);

            var serviceName = $"SuperTroco -- {nameof(PreSaleApi)} -- {restRequest.Method.ToString()}";

            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content, "application/json");

            logger.WriteEvent(serviceName + " -- Request", "Content: " + content);

            var sw = Stopwatch.StartNew();
            var response = restClientApi.Execute<PreSaleResponseApi>(restRequest);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, serviceName + " -- ErrorRef:" + errorRef, $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                if (response.Data != null)
                {
                    return response.Data;
                }
            }

            logger.WriteEvent(serviceName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Same flow for a sale; the parsed body is returned whether the call succeeded or failed,
        /// so callers need the body's own fields, not just a null check, to tell the outcome.
        /// </summary>
        public SaleResponseApi SaleApi(SaleRequestApi request)
        {
            var restRequest = new RestRequest(string.Format(""), Method.Post);

            var serviceName = $"SuperTroco -- {nameof(SaleApi)} -- {restRequest.Method.ToString()}";

            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content, "application/json");

            logger.WriteEvent(serviceName + " -- Request", "Content: " + content);

            var sw = Stopwatch.StartNew();
            var response = restClientApi.Execute<SaleResponseApi>(restRequest);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, serviceName + " -- ErrorRef:" + errorRef, $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                if (response.Data != null)
                {
                    return response.Data;
                }
            }

            logger.WriteEvent(serviceName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Same flow for a query, posted to the same base URL as the other *Api methods.
        /// </summary>
        public QueryResponseApi QueryApi(QueryRequestApi request)
        {
            var restRequest = new RestRequest(string.Format(""), Method.Post);

            var serviceName = $"SuperTroco -- {nameof(QueryApi)} -- {restRequest.Method.ToString()}";

            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content, "application/json");

            logger.WriteEvent(serviceName + " -- Request", "Content: " + content);

            var sw = Stopwatch.StartNew();
            var response = restClientApi.Execute<QueryResponseApi>(restRequest);

            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, serviceName + " -- ErrorRef:" + errorRef, $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                if (response.Data != null)
                {
                    return response.Data;
                }
            }

            logger.WriteEvent(serviceName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Posts the webhook request to /retailers/webhook on the retail client, so it carries the
        /// gateway headers and Basic credentials.
        /// </summary>
        public WebHookResponse Webhook(WebHookEnabledRequest request)
        {
            var resource = string.Format("/retailers/webhook");

            var restRequest = new RestRequest(resource, Method.Post);
            var serviceName = $"SuperTroco -- {nameof(Webhook)} -- {restRequest.Method.ToString()}";

            var content = JsonHelper.Serialize(request);
            restRequest.AddJsonBody(content, "application/json");

            logger.WriteEvent(serviceName + " -- Request", "Content: " + content);

            var sw = Stopwatch.StartNew();
            var response = restClientRetail.Execute<WebHookResponse>(restRequest);

            // The returned object is built fresh and only Success is set; the deserialized
            // response.Data is discarded, so any body fields reach only the logs.
            var result = new WebHookResponse();
            result.Success = response.IsSuccessful;

            if (!result.Success)
            {
                var errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, serviceName + " -- ErrorRef:" + errorRef, $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                // On failure the caller receives Success false with no status or error text; the
                // details exist only in the error log under the GUID reference.
                return result;
            }

            logger.WriteEvent(serviceName + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return result;
        }
    }
}
