/*
 * Wraps the aggregator's REST API in blocking calls made through one RestClient built from the
 * configured base URL. Auth exchanges the client ID and secret from configuration for an API key.
 * Every other method takes that key as a parameter and sends it in the X-API-KEY header, so
 * callers must call Auth first and pass its result along. Each method builds one request, logs it,
 * times the call with a Stopwatch, and then either returns the deserialized payload or logs the
 * failure and throws. TransactionList calls itself to walk the remaining result pages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Pluggy;
using RalsaZo.Models.Partners.Pluggy.Api;
using RalsaZo.Utils;
using RestSharp;

namespace RalsaZo.Business.Partners.OpenFinance.Pluggy
{
    using Configuration = RalsaZo.Library.Configuration;
    /// <summary>
    /// The API key is never stored on the instance; it travels with each call, so the only state
    /// kept is the logger and the configured RestClient.
    /// </summary>
    public class PluggyApiClient
    {
        /// <summary>
        /// Created once in the constructor with the base URL and with JSON Content-Type and Accept
        /// headers that apply to every request, so each method adds only its relative path and its
        /// own headers.
        /// </summary>
        private RestClient restClient;
        private ILogger logger;

        /// <summary>
        /// Pluggy:Url is read once here, so a changed URL affects only instances created
        /// afterwards.
        /// </summary>
        public PluggyApiClient(ILogger logger)
        {
            this.logger = logger;

            var apiurl = Configuration.GetString("Pluggy:Url");
            restClient = new RestClient(apiurl);
            restClient.AddDefaultHeader("Content-Type", "application/json");
            restClient.AddDefaultHeader("Accept", "application/json");
        }

        public string Auth()
        {
            string apiResourceName = string.Format("/auth");
            RestRequest request = new RestRequest(apiResourceName, Method.Post);
            string requestInfo = $"Pluggy -- {apiResourceName} -- {request.Method}";
            request.AddHeader("Content-type", "application/json");
            // The credentials come from configuration on every call, not from the caller, and the
            // serialized object is attached as the JSON body.
            var requestBody = JsonHelper.Serialize(new AuthRequest
            {
                clientId = Configuration.GetString("Pluggy:ClientID"),
                clientSecret = Configuration.GetString("Pluggy:ClientSecret"),
            }, true);
            request.AddJsonBody(requestBody);

            // A fixed placeholder is logged instead of the body, so the client secret is not
            // written to the log.
            logger.WriteEvent(requestInfo + " -- Request", "Content: [credentials omitted]");

            Stopwatch watch = Stopwatch.StartNew();
            // Execute blocks until the response arrives and deserializes the body into
            // AuthResponse; RestSharp reports IsSuccessful as false both for transport failures
            // and for non-2xx statuses.
            RestResponse<AuthResponse> response = restClient.Execute<AuthResponse>(request);
            if (!response.IsSuccessful)
            {
                // The random ErrorRef ties this log entry to the failure; the thrown message
                // carries only the status code and RestSharp's error message, not the ErrorRef or
                // the response body, which are found only in the log.
                string errorID = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorID, $"ErrorRef:{errorID}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                throw new Exception($"StatusCode: {response.StatusCode} - Error: {response.ErrorMessage}");
            }
            // Only the status code is logged on success, which keeps the returned key out of the
            // log.
            logger.WriteEvent(requestInfo + " -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);

            // The key is handed back to the caller; PluggyBusiness caches it and passes it into
            // every other method here.
            return response.Data.apiKey;
        }

        /// <summary>
        /// Requests a connect token whose request body holds only clientUserId, set to the install
        /// ID, and returns the accessToken field of the reply.
        /// </summary>
        public string ConnectTokenGet(string apiKey, int installID, string itemID = null)
        {
            string apiResourceName = string.Format("/connect_token");
            RestRequest request = new RestRequest(apiResourceName, Method.Post);
            string requestInfo = $"Pluggy -- {apiResourceName} -- {request.Method}";

            request.AddHeader("X-API-KEY", apiKey);

            var requestBody = new
            {
                clientUserId = installID
            };
            request.AddJsonBody(requestBody);

            logger.WriteEvent(requestInfo + " -- Request", "Content: " + itemID);

            Stopwatch watch = Stopwatch.StartNew();
            RestResponse<ConnectTokenResponse> response = restClient.Execute<ConnectTokenResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorID = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorID, $"ErrorRef:{errorID}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                throw new Exception($"StatusCode: {response.StatusCode} - Error: {response.ErrorMessage}");
            }
            logger.WriteEvent(requestInfo + " -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);

            return response.Data.accessToken;
        }

        /// <summary>
        /// Lists the item's accounts filtered to type BANK and returns the Results field of the
        /// single response; unlike TransactionList, no further pages are requested.
        /// </summary>
        public List<BankAccount> AccountGet(string apiKey, string itemID)
        {
            string apiResourceName = string.Format("/accounts");
            RestRequest request = new RestRequest(apiResourceName, Method.Get);
            string requestInfo = $"Pluggy -- {apiResourceName} -- {request.Method}";

            request.AddHeader("X-API-KEY", apiKey);
            request.AddQueryParameter("itemId", itemID);
            request.AddQueryParameter("type", "BANK");

            logger.WriteEvent(requestInfo + " -- Request", "Content: " + itemID);

            Stopwatch watch = Stopwatch.StartNew();
            RestResponse<BankAccountResponse> response = restClient.Execute<BankAccountResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorID = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorID, $"ErrorRef:{errorID}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                throw new Exception($"StatusCode: {response.StatusCode} - Error: {response.ErrorMessage}");
            }
            // Unlike Auth and ConnectTokenGet, the success log here includes the full response
            // body.
            logger.WriteEvent(requestInfo + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);

            return response.Data.Results;
        }

        /// <summary>
        /// Fetches one account by the ID placed in the path, still sending the same itemId and type
        /// query parameters as the list call.
        /// </summary>
        public BankAccount AccountGet(string apiKey, string itemID, string accountID)
        {
            string apiResourceName = string.Format("/accounts/{0}", accountID);
            RestRequest request = new RestRequest(apiResourceName, Method.Get);
            string requestInfo = $"Pluggy -- {apiResourceName} -- {request.Method}";

            request.AddHeader("X-API-KEY", apiKey);
            request.AddQueryParameter("itemId", itemID);
            request.AddQueryParameter("type", "BANK");

            logger.WriteEvent(requestInfo + " -- Request", "Content: " + itemID);

            Stopwatch watch = Stopwatch.StartNew();
            RestResponse<BankAccount> response = restClient.Execute<BankAccount>(request);
            if (!response.IsSuccessful)
            {
                string errorID = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorID, $"ErrorRef:{errorID}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                throw new Exception($"StatusCode: {response.StatusCode} - Error: {response.ErrorMessage}");
            }
            logger.WriteEvent(requestInfo + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);

            return response.Data;
        }

        /// <summary>
        /// Dates are sent as yyyy-MM-dd, so any time-of-day part is dropped; an absent bound leaves
        /// the parameter out so the server default applies. For example 2024-03-15 17:40 is sent as
        /// from=2024-03-15. The API answers one page at a time; the pages after the given one are read
        /// the same way and their transactions appended.
        /// </summary>
        public List<Transaction> TransactionList(string apiKey, string openFinanceAccountID, DateTime? dateFrom = null, DateTime? dateTo = null, int page = 1)
        {
            string apiResourceName = string.Format("/transactions");
            RestRequest request = new RestRequest(apiResourceName, Method.Get);
            string requestInfo = $"Pluggy -- {apiResourceName} -- {request.Method}";

            request.AddHeader("X-API-KEY", apiKey);
            request.AddQueryParameter("accountId", openFinanceAccountID);

            if (dateFrom.HasValue)
            {
                request.AddQueryParameter("from", dateFrom.HasValue ? dateFrom.Value.ToString("yyyy-MM-dd") : null);
            }

            if (dateTo.HasValue)
            {
                request.AddQueryParameter("to", dateTo.HasValue ? dateTo.Value.ToString("yyyy-MM-dd") : null);
            }

            // Page 1 is requested without a page parameter, so the first request relies on the
            // server's default page.
            if (page > 1)
            {
                request.AddQueryParameter("page", page.ToString());
            }

            logger.WriteEvent(requestInfo + " -- Request", "Content: " + openFinanceAccountID);

            Stopwatch watch = Stopwatch.StartNew();
            RestResponse<TransactionResponse> response = restClient.Execute<TransactionResponse>(request);
            if (!response.IsSuccessful)
            {
                string errorID = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorID, $"ErrorRef:{errorID}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                throw new Exception($"StatusCode: {response.StatusCode} - Error: {response.ErrorMessage}");
            }
            logger.WriteEvent(requestInfo + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);

            // With TotalPages 3 and page 1, the page 1 call recurses for page 2, which recurses
            // for page 3; that call stops because 3 < 3 is false. Each level appends the deeper
            // results after its own, giving pages 1, 2 and 3 in order. Every level is a separate
            // request with its own log entries and the same key and date filters.
            if (page < response.Data.TotalPages)
                response.Data.Results.AddRange(TransactionList(apiKey, openFinanceAccountID, dateFrom, dateTo, page + 1));
            return response.Data.Results;
        }

        /// <summary>
        /// Fetches the item record itself by ID; PluggyBusiness reads its connector name to label
        /// the mapped account.
        /// </summary>
        public Item AccountRetrieve(string apiKey, string itemID)
        {
            string apiResourceName = string.Format("/items/{0}", itemID);
            RestRequest request = new RestRequest(apiResourceName, Method.Get);
            string requestInfo = $"Pluggy -- {apiResourceName} -- {request.Method}";

            request.AddHeader("X-API-KEY", apiKey);

            logger.WriteEvent(requestInfo + " -- Request", "Content: " + itemID);

            Stopwatch watch = Stopwatch.StartNew();
            RestResponse<Item> response = restClient.Execute<Item>(request);
            if (!response.IsSuccessful)
            {
                string errorID = Guid.NewGuid().ToString();
                logger.WriteError(response.ErrorException, requestInfo + " -- ErrorRef:" + errorID, $"ErrorRef:{errorID}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);
                throw new Exception($"StatusCode: {response.StatusCode} - Error: {response.ErrorMessage}");
            }
            logger.WriteEvent(requestInfo + " -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), watch.ElapsedMilliseconds);

            return response.Data;
        }
    }
}
