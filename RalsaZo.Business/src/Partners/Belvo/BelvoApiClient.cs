/*
 * Each method calls one endpoint of the bank-data aggregator configured under the Belvo keys and
 * follows the same steps. It builds a resource path and a RestRequest, then an endpoint label that
 * prefixes every log entry for that call, and, for POST calls, serializes and logs a request body.
 * It then times the call and returns response.Data on both success and failure, so only the log
 * shows which outcome happened. All methods share the one RestClient and the secret id and
 * password set by the constructor. They need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Partners.Belvo;
using RalsaZo.Utils;
using RestSharp;
using RestSharp.Authenticators;

namespace RalsaZo.Business.Partners.Belvo
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// Thin wrapper over the aggregator's REST API. Every call logs its outcome with the elapsed
    /// time and returns the deserialized body. Failures never throw to the caller.
    /// </summary>
    public class BelvoApiClient
    {
        /// <summary>
        /// Created once in the constructor and reused by every method, so the base URL and
        /// credentials stay fixed for the life of this object.
        /// </summary>
        private RestClient restClient;
        private ILogger logger;
        /// <summary>
        /// The credentials are used in two places: as basic authentication on the client and inside
        /// the token request body.
        /// </summary>
        private string secretId;
        private string secretPassword;

        /// <summary>
        /// Reads Belvo:SecretId, Belvo:SecretPassword and Belvo:Url once. Every later request
        /// reuses this client, with basic authentication and a JSON content type.
        /// </summary>
        public BelvoApiClient(ILogger logger)
        {
            this.logger = logger;
            this.secretId = Configuration.GetString("Belvo:SecretId");
            this.secretPassword = Configuration.GetString("Belvo:SecretPassword");
            // Resource paths below start with a slash and are resolved against this configured
            // base URL.
            restClient = new RestClient(new RestClientOptions(Configuration.GetString("Belvo:Url")) { Authenticator = new HttpBasicAuthenticator(this.secretId, this.secretPassword) });
            restClient.AddDefaultHeader("Content-Type", "application/json");
        }

        /// <summary>
        /// linkId is optional. When null, the token request is built without a link.
        /// </summary>
        public TokenResponse TokenGet(string linkId = null)
        {
            // string.Format with no arguments returns the literal unchanged.
            string resource = string.Format("/api/token/");

            RestRequest request = new RestRequest(resource, Method.Post);

            // The label has the form "Belvo -- /api/token/ -- Post". The request, error and OK
            // entries of one call all start with it, so they can be grouped in the log.
            string endpoint = string.Format("Belvo -- {0} -- {1}", resource, request.Method.ToString());
            // The body carries the secret id and password together with the link id.
            string requestContent = JsonHelper.Serialize(new TokenRequest(secretId, secretPassword, linkId));
            request.AddJsonBody(requestContent);
            // Only the link id goes to the request log here, not the serialized body.
            logger.WriteEvent(endpoint + " -- Request", "LinkId: " + linkId);

            // The stopwatch starts just before Execute, so the logged milliseconds cover the HTTP
            // call and deserialization, not the request building above.
            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<TokenResponse>(request);
            // On failure a fresh GUID is logged as ErrorRef with the status and body, so a report
            // can be matched to its log entry. The returned Data may be null, so callers must
            // check it.
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, endpoint + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            // Unlike the other methods, the OK entry here logs only the status code and leaves out
            // the response content.
            logger.WriteEvent(endpoint + " -- OK", string.Format("StatusCode: {0}", response.StatusCode), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            // Success and failure return the same property. A caller can tell them apart only by
            // what Data holds.
            return response.Data;
        }

        public LinkListResponse LinkList(int installId, int page = 1)
        {
            // external_id is "fennovio-" plus the install id. For example, install 42 on page 2 gives
            // ?page=2&external_id=fennovio-42. Pages start at 1.
            string resource = string.Format("/api/links/?page={0}&external_id=fennovio-{1}", page, installId);

            // A GET carries no body, so the page and install filters travel only in the query
            // string built above.
            RestRequest request = new RestRequest(resource, Method.Get);

            string endpoint = string.Format("Belvo -- {0} -- {1}", resource, request.Method.ToString());

            var stopWatch = Stopwatch.StartNew();
            // Only the requested page is fetched. No loop here follows further pages.
            var response = restClient.Execute<LinkListResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, endpoint + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            // The OK entry includes the full response content, so successful bodies are written to
            // the log too.
            logger.WriteEvent(endpoint + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }
        public Link LinkGet(string linkId)
        {
            // linkId is placed into the path as given, with a trailing slash. For example, "abc"
            // gives /api/links/abc/, and a null linkId gives /api/links//.
            string resource = string.Format("/api/links/{0}/", linkId);

            RestRequest request = new RestRequest(resource, Method.Get);

            string endpoint = string.Format("Belvo -- {0} -- {1}", resource, request.Method.ToString());

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<Link>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, endpoint + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(endpoint + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }
        /// <summary>
        /// Returns the parsed delete body. On failure this is whatever was deserialized, which may
        /// be null.
        /// </summary>
        public BaseResponse LinkDelete(string linkId)
        {
            // Same path as LinkGet. Only the HTTP method differs, so one link id addresses both
            // read and delete.
            string resource = string.Format("/api/links/{0}/", linkId);

            RestRequest request = new RestRequest(resource, Method.Delete);

            string endpoint = string.Format("Belvo -- {0} -- {1}", resource, request.Method.ToString());

            var stopWatch = Stopwatch.StartNew();
            var response = restClient.Execute<BaseResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, endpoint + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(endpoint + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Defaults to checking accounts. Pass another category string to list other account types.
        /// </summary>
        public List<Account> AccountList(string linkId, string accountCategory = "CHECKING_ACCOUNT")
        {
            // Accounts are requested with a POST and a JSON body rather than with query
            // parameters.
            string resource = string.Format("/api/accounts/");


            RestRequest request = new RestRequest(resource, Method.Post);

            string endpoint = string.Format("Belvo -- {0} -- {1}", resource, request.Method.ToString());

            string requestContent = JsonHelper.Serialize(new AccountListRequest() { link = linkId, AccountCategory = accountCategory });
            request.AddJsonBody(requestContent);
            // Unlike TokenGet, the whole serialized body is logged, since it holds only the link
            // and the category.
            logger.WriteEvent(endpoint + " -- Request", "Content: " + requestContent);


            var stopWatch = Stopwatch.StartNew();
            // The body is deserialized directly into a list. On failure Data can be null rather
            // than empty, so callers that iterate it must check first.
            var response = restClient.Execute<List<Account>>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, endpoint + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(endpoint + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }
        /// <summary>
        /// Both bounds are optional. With neither given, the body holds only the link, and the
        /// range is left to the service.
        /// </summary>
        public List<Transaction> TransactionList(string linkId, DateTime? dateFrom = null, DateTime? dateTo = null) 
        {
            string resource = string.Format("/api/transactions/");

            RestRequest request = new RestRequest(resource, Method.Post);

            string endpoint = string.Format("Belvo -- {0} -- {1}", resource, request.Method.ToString());

            // Bounds are sent as yyyy-MM-dd, so the time of day is dropped: 23:59 on a day is sent
            // as that day. A bound left null is not set on the request.
            var _request = new TransactionListRequest() { link = linkId };
            if (dateFrom.HasValue)
            {
                _request.date_from = dateFrom.Value.ToString("yyyy-MM-dd");
            }
            if (dateTo.HasValue)
            {
                _request.date_to = dateTo.Value.ToString("yyyy-MM-dd");
            }
            // Serialization comes after both optional bounds are set, so the logged content shows
            // exactly which filters were sent.
            string requestContent = JsonHelper.Serialize(_request);
            request.AddJsonBody(requestContent);
            logger.WriteEvent(endpoint + " -- Request", "Content: " + requestContent);


            var stopWatch = Stopwatch.StartNew();
            // One POST returns one list, with no paging done here.
            var response = restClient.Execute<List<Transaction>>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, endpoint + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            logger.WriteEvent(endpoint + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }
        public List<ReceivableTransaction> ReceivableTransactionList(string linkId, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            // This path has no /api prefix. It still uses the same base URL, credentials and
            // filter shape as TransactionList.
            string resource = string.Format("/receivables/transactions/");

            // Also a POST with a JSON body, like TransactionList.
            RestRequest request = new RestRequest(resource, Method.Post);

            string endpoint = string.Format("Belvo -- {0} -- {1}", resource, request.Method.ToString());

            // Same date-filter rules as TransactionList: date only, and null bounds are not set.
            var _request = new TransactionListRequest() { link = linkId };
            if (dateFrom.HasValue)
            {
                _request.date_from = dateFrom.Value.ToString("yyyy-MM-dd");
            }
            if (dateTo.HasValue)
            {
                _request.date_to = dateTo.Value.ToString("yyyy-MM-dd");
            }
            
            // The request object is the same TransactionListRequest type that TransactionList
            // sends, so both endpoints receive the same filter fields.
            string requestContent = JsonHelper.Serialize(_request);
            request.AddJsonBody(requestContent);
            logger.WriteEvent(endpoint + " -- Request", "Content: " + requestContent);


            var stopWatch = Stopwatch.StartNew();
            // The response is read as ReceivableTransaction items, not Transaction, even though
            // the request shape matches TransactionList.
            var response = restClient.Execute<List<ReceivableTransaction>>(request);
            if (!response.IsSuccessful)
            {
                string errorRef = Guid.NewGuid().ToString();
                // As in every other method, the failure is logged under a new ErrorRef and Data is
                // still returned, so nothing is thrown for a non-success status.
                logger.WriteError(response.ErrorException, endpoint + " -- ErrorRef:" + errorRef, string.Format("ErrorRef:{0}; StatusCode: {1}; Content: {2}", errorRef, response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);
                return response.Data;
            }
            // The OK entry logs the full content here too, so large receivable lists end up in the
            // log in full.
            logger.WriteEvent(endpoint + " -- OK", string.Format("StatusCode: {0}; Content: {1}", response.StatusCode, response.Content), System.Reflection.MethodBase.GetCurrentMethod(), stopWatch.ElapsedMilliseconds);

            return response.Data;
        }
    }
}
