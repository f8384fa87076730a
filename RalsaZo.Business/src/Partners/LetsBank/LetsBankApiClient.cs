/*
 * Wraps the partner banking API for the rest of the business layer: OAuth token grants, onboarding
 * signup, beneficiary and bank slip operations, bill payments, account balance and statement,
 * two-factor proxy sessions, and the Pix key, claim, QR code, transfer, statement and refund
 * calls. The class stores no token. Only the two signup methods fetch one internally, through
 * GetToken, and every other call takes the caller's token string, so obtaining and renewing it is
 * the caller's job. Every call except the PDF download goes through one RestClient that the
 * constructor builds from configuration, and each call follows the same sequence: build the
 * request, log it, time the exchange, then log and map the result. GetErrorMessage uses a private
 * lookup table to turn the code or message of a failed response into Portuguese text for the user.
 */
using Beneficiary = RalsaZo.Models.Partners.LetsBank.Beneficiary;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.LetsBank;
using RalsaZo.Models.Partners.LetsBank.BankAccount;
using RalsaZo.Models.Partners.LetsBank.Pix;
using RalsaZo.Models.Partners.LetsBank.Proxy2fa;
using RalsaZo.Models.Partners.LetsBank.Slip;
using RalsaZo.Models.Partners.LetsBank.SignUp;
using RalsaZo.Utils;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;

namespace RalsaZo.Business.Partners.LetsBank
{
    /// <summary>
    /// Each public method wraps one endpoint of the partner API: it builds the request, logs it
    /// with elapsed time, and on failure logs a fresh ErrorRef GUID with status and body so a
    /// caller-visible error can be matched to its log entry. Methods differ in how failure is
    /// surfaced: token and signup calls throw, slip lookups and payments return ServiceResult, Pix
    /// calls return a response object with a code, and a few return null or the deserialized body.
    /// </summary>
    public class LetsBankApiClient
    {
        /// <summary>
        /// Built once in the constructor from the trimmed base URL. Every endpoint string in this
        /// class starts with "/v0/" and is resolved against it, so the base must not already
        /// contain that segment.
        /// </summary>
        private RestClient restClient;
        /// <summary>
        /// Every call writes at least one entry here: an optional Request entry holding the JSON
        /// body, then either an OK entry with status and elapsed milliseconds or an error entry
        /// keyed by a fresh ErrorRef.
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// Keeps the configured URL after any "/v0" suffix has been removed. DownloadAsync reads it
        /// again to build an absolute address, because that call does not go through restClient.
        /// </summary>
        private string apiUrl;
        /// <summary>
        /// Only the three token grants send clientId and clientSecret, as form fields. No other
        /// request carries them.
        /// </summary>
        private string clientId;
        private string clientSecret;

        /// <summary>
        /// All three settings are read with the required flag set, so construction depends on
        /// ApiUrl, ClientId and ClientSecret all being configured. The same RestClient is reused
        /// for every call made through this instance.
        /// </summary>
        public LetsBankApiClient(ILogger logger)
        {
            this.logger = logger;
            this.apiUrl = Library.Configuration.GetString("LetsBank:ApiUrl", null, true);

            if (this.apiUrl.IndexOf("/v0") > 0)
                this.apiUrl = this.apiUrl.Substring(0, this.apiUrl.IndexOf("/v0"));

            // All three required settings are read before the client is built. A missing value
            // therefore stops construction before any request can be sent with incomplete
            // credentials.
            this.clientId = Library.Configuration.GetString("LetsBank:ClientId", null, true);
            this.clientSecret = Library.Configuration.GetString("LetsBank:ClientSecret", null, true);

            // The RestClient is created only after the trim, so its base address never includes
            // the version segment.
            this.restClient = new RestClient(this.apiUrl);
        }

        /// <summary>
        /// Client-credentials grant. A non-success response throws with the raw response body as
        /// the message, so callers never get a null token from this method on failure.
        /// </summary>
        public AccessToken GetToken()
        {
            // The three token methods post to this same path and differ only in grant_type and the
            // fields added after it. The interpolated string has no placeholders, so string.Format
            // returns it unchanged.
            var endpoint = string.Format($"/v0/oauth/token");
            var restRequest = new RestRequest(endpoint, Method.Post);
            // Nothing is added as a body here, so RestSharp sends the parameters added below as
            // URL-encoded form fields in the POST body, matching this header.
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            // The prefix is built before the call, so the request, OK and error entries for one
            // call all start with the same endpoint and method text.
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            restRequest.AddParameter("grant_type", "client_credentials");
            restRequest.AddParameter("client_id", this.clientId);
            restRequest.AddParameter("client_secret", this.clientSecret);

            // The timer starts just before the call, so the logged elapsed time covers only the
            // HTTP exchange.
            var timer = Stopwatch.StartNew();
            // The JSON body is deserialized into AccessToken. A non-2xx status, or a failure to
            // complete the exchange, leaves IsSuccessful false and sends control into the error
            // branch.
            var response = this.restClient.Execute<AccessToken>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                // The ErrorRef appears in both the log title and the detail, so the entry can be
                // found by searching either field. The elapsed time is read while the stopwatch is
                // still running, so it covers only the exchange and the string building for this
                // line.
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // The exception carries only the response body, not the ErrorRef, so a caller who
                // reports this message is matched to the log entry by its content.
                throw new Exception(response.Content);
            }

            // Only the status code is logged on success, so the token text in the body does not
            // reach the log through this entry.
            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Authorization-code grant; code and redirectUri must match what the authorization step
        /// used, apart from the one fallback handled below.
        /// </summary>
        public RefreshToken RefreshToken(string code, string redirectUri)
        {
            var endpoint = string.Format($"/v0/oauth/token");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            // The code is exchanged for tokens here. It belongs to the authorization step, so the
            // same code cannot be reused after this grant has succeeded or failed on the server.
            restRequest.AddParameter("grant_type", "authorization_code");
            restRequest.AddParameter("client_id", this.clientId);
            restRequest.AddParameter("client_secret", this.clientSecret);
            restRequest.AddParameter("code", code);
            restRequest.AddParameter("redirect_uri", redirectUri);

            // The stopwatch is not restarted for the retry, so the elapsed time logged after a
            // retry covers both exchanges.
            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<RefreshToken>(restRequest);
            if (!response.IsSuccessful)
            {
                // The server rejects an authorization code whose redirect URI differs from the one
                // it was issued with, so one retry is made with "LetsBank" replaced by "SmartBank"
                // in the URI; any other failure, or a failed retry, falls through to the shared
                // error path below.
                if (response.StatusCode == HttpStatusCode.Unauthorized && response.Content.Contains("Different redirect url"))
                {
                    // The request is built again from scratch rather than reused, so the retry
                    // carries exactly one redirect_uri parameter and not both values.
                    restRequest = new RestRequest(endpoint, Method.Post);
                    restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                    restRequest.AddParameter("grant_type", "authorization_code");
                    restRequest.AddParameter("client_id", this.clientId);
                    restRequest.AddParameter("client_secret", this.clientSecret);
                    restRequest.AddParameter("code", code);
                    restRequest.AddParameter("redirect_uri", redirectUri.Replace("LetsBank", "SmartBank"));
                    // The first response is overwritten here, so from this point the shared error
                    // path below only sees the retry's status and body.
                    response = this.restClient.Execute<RefreshToken>(restRequest);
                    if (response.IsSuccessful)
                    {
                        // A successful retry returns without the OK entry further down. This entry
                        // is its only success log, and its elapsed time includes the failed first
                        // attempt.
                        this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                        return response.Data;
                    }
                }

                // This path is reached both for first-attempt failures and for a failed retry; in
                // the retry case the logged status and content are those of the second response.
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // The thrown message is the body of whichever response failed last. For the retry
                // case that is the second server reply.
                throw new Exception(response.Content);
            }

            // Reached only when the first attempt succeeds. The retry branch either returns on its
            // own or falls into the throw above.
            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Refresh-token grant; throws with the response body on any failure, like the other token
        /// calls.
        /// </summary>
        public RefreshToken GetAccessTokenByRefreshToken(string refreshToken)
        {
            var endpoint = string.Format($"/v0/oauth/token");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            // The refresh grant needs the client credentials as well as the refresh token. Without
            // them the request differs from what the server expects for this grant.
            restRequest.AddParameter("grant_type", "refresh_token");
            restRequest.AddParameter("client_id", this.clientId);
            restRequest.AddParameter("client_secret", this.clientSecret);
            restRequest.AddParameter("refresh_token", refreshToken);

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<RefreshToken>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // As with the other token grants, a failed refresh never returns null. The caller
                // gets an exception whose message is the server body.
                throw new Exception(response.Content);
            }

            // As in the other grants, only the status is logged, so the new tokens in the body
            // stay out of the log entry.
            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// A new client-credentials token is fetched on every call, so a token failure surfaces as
        /// the exception from GetToken before any signup request is sent.
        /// </summary>
        public SignupLinkResponse SignupRequestLink(SignupLinkRequest request)
        {
            // If the token call throws, its exception propagates unchanged, and neither the marker
            // entry below nor the signup request is produced.
            var accessToken = this.GetToken();
            // The marker entry is written before the request is built, so it appears in the log
            // even when serialization or the call fails later.
            this.logger.WriteMessage("LetsBank: RequestInvite", string.Empty, MethodBase.GetCurrentMethod());

            var endpoint = string.Format($"/v0/signup/link");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            // The token is sent without a scheme prefix, matching every other RestSharp call in
            // this class.
            restRequest.AddHeader("Authorization", accessToken.access_token);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            // Every JSON body in this class goes through the same Serialize call with the same
            // three flags, so all payloads share one serialization setup.
            var jsonPayload = request.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            // The full request body is logged before sending, so anything placed in the request
            // ends up in the log.
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            // The body is deserialized into SignupLinkResponse on success and also on failure.
            // That is why the already-active case below can return Data.
            var response = this.restClient.Execute<SignupLinkResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                // The error entry is written before the already-active check. An account that
                // already exists is therefore logged as an error even though the caller receives a
                // normal return.
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // An already-active account is treated as a usable outcome rather than a failure:
                // the deserialized body, which may be null, is returned to the caller, while every
                // other error throws with the raw response content as the message.
                if (response.Content.Contains("CONTA_ATIVA_EXISTENTE"))
                    return response.Data;

                throw new Exception(response.Content);
            }

            // Unlike the token grants, the success entry here includes the full response body.
            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Returns the raw response text instead of a typed object, and throws with the body on
        /// failure.
        /// </summary>
        public string SignupBatchProcess(SignupRequest request)
        {
            var accessToken = this.GetToken();
            this.logger.WriteMessage("LetsBank: SignupRequestQueue", string.Empty, MethodBase.GetCurrentMethod());

            // Goes through the same GetToken step as the link request. Each batch call therefore
            // costs one extra token request.
            var endpoint = string.Format($"/v0/onboarding/batchsinglesignup");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken.access_token);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            var jsonPayload = request.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            // The untyped Execute is used because only the raw text is returned. No
            // deserialization takes place.
            var response = this.restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // There is no special case here, so any non-success status, including one that
                // means the account already exists, throws with the body.
                throw new Exception(response.Content);
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            // The raw body text is returned as it came from the server. Interpreting it is left to
            // the caller.
            return response.Content;
        }

        /// <summary>
        /// On failure this returns whatever was deserialized from the error body, which is commonly
        /// null, instead of throwing.
        /// </summary>
        public Beneficiary GetBeneficiaryByHash(string accessToken, string hash)
        {
            // The hash is placed into the path as given, so it must form a single path segment for
            // the request to reach this endpoint.
            var endpoint = string.Format($"/v0/beneficiary/hash/{hash}");
            var restRequest = new RestRequest(endpoint, Method.Get);
            // The caller's token string goes into the header exactly as passed. No scheme is added
            // here, so the caller supplies whatever form the server expects.
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<Beneficiary>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // This return is identical to the success return. Apart from the log entry, the
                // caller can tell a failure only by the value that comes back, usually null.
                return response.Data;
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Throws with the response body on failure; on success returns the deserialized
        /// registration.
        /// </summary>
        public RegisterBankSlip BankSlipRegister(string accessToken, BankSlipRegisterRequest request)
        {
            var endpoint = string.Format($"/v0/bankSlip");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            // This call takes the caller's token instead of fetching one, so registering a slip
            // depends on the caller holding a valid token.
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            var jsonPayload = request.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<RegisterBankSlip>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // Registration failures throw, unlike the later slip lookups, which return a
                // failed ServiceResult instead.
                throw new Exception(response.Content);
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Fetches the PDF of a registered bank slip by its hash and returns the raw bytes. It uses
        /// a separate HttpClient rather than restClient, and it writes nothing to the log on
        /// success or on failure.
        /// </summary>
        public byte[] DownloadAsync(string accessToken, string hash)
        {
            var url = this.apiUrl;
            if (url.Substring(url.Length - 1) != "/")
                url += "/";
            url = $"{url}v0/bankSlip/hash/{hash}/pdfDownload";

            // A new HttpClient is created for each download and disposed when the using block
            // ends. No connection state is shared with restClient.
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                // Unlike the RestSharp calls, which put the raw token in the Authorization header,
                // this request sends it with the "Bearer" scheme, so callers pass the same bare
                // token string to both styles.
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);

                // The call blocks on the task despite the method name, and a non-success HTTP
                // status throws instead of returning the error page as bytes.
                var task = httpClient.GetAsync(url);
                task.Wait();
                task.Result.EnsureSuccessStatusCode();
                // The whole PDF is read into one array by blocking on Result, so the file is held
                // in memory in full before it is returned.
                return task.Result.Content.ReadAsByteArrayAsync().Result;
            }
        }

        /// <summary>
        /// Each of the three identifiers is sent only when non-empty, so callers may pass any
        /// subset; passing none sends the request with no query parameters.
        /// </summary>
        public ServiceResult<BankSlipData> GetBankSlipData(string accessToken, string barCode, string barCodeOrDigitableLine, string digitableLine)
        {
            var endpoint = $"/v0/payments/bankSlip";

            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Authorization", accessToken);
            // The parameters are added in a fixed order: barCode, then digitableLine, then
            // barCodeOrDigitableLine. For example, barCode "123" with the other two empty produces
            // "?barCode=123". Null and empty are treated the same.
            if (!string.IsNullOrEmpty(barCode))
                restRequest.AddQueryParameter("barCode", barCode);
            if (!string.IsNullOrEmpty(digitableLine))
                restRequest.AddQueryParameter("digitableLine", digitableLine);
            if (!string.IsNullOrEmpty(barCodeOrDigitableLine))
                restRequest.AddQueryParameter("barCodeOrDigitableLine", barCodeOrDigitableLine);

            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            // Failures here never throw for an HTTP error. The ServiceResult wrapper carries
            // success or failure to the caller instead.
            var response = this.restClient.Execute<BankSlipData>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // The raw response content becomes the failure message of the ServiceResult.
                return ServiceResult<BankSlipData>.BuildFail(response.Content);
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            // On success the deserialized slip data is wrapped as is. Any validation of its fields
            // is left to the caller.
            return ServiceResult<BankSlipData>.BuildSuccess(response.Data);
        }

        /// <summary>
        /// The identifier is optional in the same way as in the bank slip lookup.
        /// </summary>
        public ServiceResult<UtilityCompanySlipData> GetUtilityCompanySlipData(string accessToken, string barCodeOrDigitableLine)
        {
            // Bills use their own path and take only the combined identifier, which is added to
            // the query only when it is non-empty.
            var endpoint = $"/v0/payments/bills";

            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Authorization", accessToken);
            if (!string.IsNullOrEmpty(barCodeOrDigitableLine))
                restRequest.AddQueryParameter("barCodeOrDigitableLine", barCodeOrDigitableLine);

            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<UtilityCompanySlipData>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // As in the bank slip lookup, the raw body becomes the failure message, so callers
                // that show it display the server's own error text.
                return ServiceResult<UtilityCompanySlipData>.BuildFail(response.Content);
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return ServiceResult<UtilityCompanySlipData>.BuildSuccess(response.Data);
        }

        /// <summary>
        /// The voucher obtained from the two-factor flow is attached as a parameter beside the JSON
        /// body, and the path goes through the 2fa proxy.
        /// </summary>
        public ServiceResult<PaidBankSlip> RequestBankSlipPayment(string accessToken, string barCode, string digitableLine, decimal paymentValue, string voucher)
        {
            var endpoint = $"/v0/payments/2fa-proxy/bankSlip";

            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Authorization", accessToken);
            // The voucher is added as a separate request parameter and is not part of the
            // serialized JSON. It also appears neither in the logged payload nor in logMessage.
            restRequest.AddParameter("voucher", voucher);

            // The request object is filled from the loose arguments, so a caller can pass either
            // barCode or digitableLine and leave the other null.
            var paymentRequest = new BankSlipPaymentRequest()
            {
                barCode = barCode,
                digitableLine = digitableLine,
                amount = paymentValue
            };

            // The amount is serialized as decimal, so the value is sent without floating-point
            // rounding.
            var jsonPayload = paymentRequest.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            // In this method logMessage is built after the body is attached. It holds the same
            // endpoint and method text as in the other calls.
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<PaidBankSlip>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // A rejected payment returns a failed ServiceResult carrying the server body. The
                // caller must check the result rather than catch an exception.
                return ServiceResult<PaidBankSlip>.BuildFail(response.Content);
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return ServiceResult<PaidBankSlip>.BuildSuccess(response.Data);
        }

        /// <summary>
        /// Utility bills reuse the bank slip request shape for their body.
        /// </summary>
        public ServiceResult<PaidUtilityCompanySlip> RequestUtilityCompanySlipPayment(string accessToken, string barCode, string digitableLine, decimal paymentValue, string voucher)
        {
            // Unlike the bank slip payment, this path does not include the 2fa-proxy segment, yet
            // the same voucher parameter is still attached.
            var endpoint = $"/v0/payments/utilityBills";

            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Authorization", accessToken);
            restRequest.AddParameter("voucher", voucher);

            var paymentRequest = new BankSlipPaymentRequest()
            {
                barCode = barCode,
                digitableLine = digitableLine,
                amount = paymentValue
            };

            var jsonPayload = paymentRequest.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<PaidUtilityCompanySlip>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                return ServiceResult<PaidUtilityCompanySlip>.BuildFail(response.Content);
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            // The success result wraps the deserialized confirmation. Its contents are read only
            // by the caller.
            return ServiceResult<PaidUtilityCompanySlip>.BuildSuccess(response.Data);
        }

        /// <summary>
        /// The tax id goes straight into the query string without encoding; on failure the
        /// deserialized error body, commonly null, is returned.
        /// </summary>
        public AccountBalance AccountBalance(string accessToken, string cpfCnpj)
        {
            // The query string is built by hand, so the resulting URL depends on exactly what the
            // caller passes as cpfCnpj.
            var endpoint = $"/v0/baccounts/balance?cpfCnpj={cpfCnpj}";
            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<AccountBalance>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // Failures are logged and then returned like successes. A null result, or a
                // default-looking balance, is the only sign of failure a caller receives.
                return response.Data;
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Returns the account statement entries for a tax id and date range. An empty range yields
        /// an empty list, and any other failure throws. The caller's token is sent unchanged in the
        /// Authorization header.
        /// </summary>
        public List<AccountStatement> AccountStatement(string accessToken, string cpfCnpj, DateTime dateFrom, DateTime dateTo, bool detailed)
        {
            // Dates are formatted as "yyyy-MM-dd" and detailed as lowercase text, for example 2
            // March 2024 to 31 March 2024 gives
            // beginDate=2024-03-02&endDate=2024-03-31&detailed=false. Only the date part of each
            // DateTime is sent.
            var endpoint = $"/v0/baccounts/statement?cpfCnpj={cpfCnpj}&beginDate={dateFrom.ToString("yyyy-MM-dd")}&endDate={dateTo.ToString("yyyy-MM-dd")}&detailed={(detailed ? "true" : "false")}";
            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            // The body is deserialized straight into a list of AccountStatement, so the successful
            // response is expected to be a JSON array.
            var response = this.restClient.Execute<List<AccountStatement>>(restRequest);
            if (!response.IsSuccessful)
            {
                // The statement endpoint signals "no entries in the range" with 204 No Content,
                // which RestSharp does not count as successful here; that case is mapped to an
                // empty list so callers can iterate without a null check.
                if (response.StatusDescription == "No Content")
                {
                    // Sem Registro - No Content
                    return new List<AccountStatement>();
                }
                var errorRef = Guid.NewGuid().ToString();
                // The same text is used as the log title and as the exception message, which ties
                // the exception to its log entry through the ErrorRef.
                var err = $"{logMessage} -- ErrorRef:{errorRef}";
                this.logger.WriteError(response.ErrorException, err, $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // Unlike the other throwing methods, the exception message here is the log line
                // with the ErrorRef, not the response body, so the body is only found in the log
                // entry with the same reference.
                throw new Exception(err);
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            // On success the list is returned as deserialized. When the body is empty or cannot be
            // read as a list, the value comes back null rather than empty.
            return response.Data;
        }

        /// <summary>
        /// Starts a two-factor session. The 2fa methods return the deserialized body on failure
        /// too, so callers must check the response content rather than expect an exception.
        /// </summary>
        public Proxy2faResponse Proxy2faBegin(string accessToken)
        {
            var endpoint = string.Format($"/v0/connect/2fa-proxy/begin");
            var restRequest = new RestRequest(endpoint, Method.Post);
            // No form parameters are added, so this POST carries the form content type with an
            // empty body. Only the token identifies the session owner.
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<Proxy2faResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // The failed body is passed back as is. A null here means the error body could not
                // be read as Proxy2faResponse.
                return response.Data;
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Cancels the two-factor session identified by the voucher.
        /// </summary>
        public Proxy2faResponse Proxy2faCancel(string accessToken, string voucher)
        {
            var endpoint = string.Format($"/v0/connect/2fa-proxy/cancel");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            restRequest.AddHeader("Authorization", accessToken);
            // The voucher that identifies the session is sent as a form field. The cancel, end and
            // resend calls all use the same shape.
            restRequest.AddParameter("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<Proxy2faResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // Cancel failures are returned, not thrown, so a caller that ignores the result
                // cannot tell whether the session was actually cancelled.
                return response.Data;
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Confirms a transaction inside an open two-factor session.
        /// </summary>
        public Proxy2faResponse Proxy2faConfirmTransaction(string accessToken, string voucher, string transactionId, string clientToken)
        {
            // The transaction id arrives as text but is sent as a number; a non-numeric or
            // out-of-range value throws FormatException or OverflowException here, before any
            // request is made.
            var iTransactionId = long.Parse(transactionId);

            var endpoint = string.Format($"/v0/connect/2fa-proxy/confirm");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            restRequest.AddHeader("Authorization", accessToken);
            // The client token travels as a header while voucher and transaction id are form
            // parameters; the confirm endpoint needs both channels.
            restRequest.AddHeader("clientToken", clientToken);
            restRequest.AddParameter("voucher", voucher);
            // The parsed long is sent as a form value. For example, the text "00123" goes out as
            // "123", because leading zeros are lost in the parse.
            restRequest.AddParameter("transactionId", iTransactionId);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<Proxy2faResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // Parche Letsbank
                if (response.Data != null && string.IsNullOrEmpty(response.Data.code))
                {
                    // A failed confirm whose body was read but carried no code is given the code
                    // "500". A caller that treats a non-empty code as failure then sees this
                    // response as failed. If the body could not be read at all, Data stays null
                    // and is returned as null.
                    response.Data.code = "500";
                }

                return response.Data;
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            // A successful confirm returns the body unchanged, with whatever code the server sent.
            return response.Data;
        }

        /// <summary>
        /// Closes the two-factor session for the voucher.
        /// </summary>
        public Proxy2faResponse Proxy2faEnd(string accessToken, string voucher)
        {
            var endpoint = string.Format($"/v0/connect/2fa-proxy/end");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            restRequest.AddHeader("Authorization", accessToken);
            // Ending the session uses the same voucher field as cancel and resend. Which of the
            // three is called determines what happens to the session on the server.
            restRequest.AddParameter("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<Proxy2faResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // As in the other 2fa calls, no exception is thrown and no placeholder code is set
                // here.
                return response.Data;
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Asks the server to send the confirmation SMS again for the same voucher.
        /// </summary>
        public Proxy2faResponse Proxy2faResendSMS(string accessToken, string voucher)
        {
            var endpoint = string.Format($"/v0/connect/2fa-proxy/resendSms");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            restRequest.AddHeader("Authorization", accessToken);
            // Resending only needs the voucher, so the session is kept and no new voucher is
            // issued by this call.
            restRequest.AddParameter("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<Proxy2faResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
                // A failed resend is returned like a success body, so the caller inspects its
                // fields to decide what to show.
                return response.Data;
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Lists the account's Pix keys. The default true asks only for active keys, and failures
        /// come back as an object whose code is set.
        /// </summary>
        public PixKeyListResponse PixKeyList(string accessToken, bool active = true)
        {
            // bool.ToString gives "True" or "False", so it is lowercased to the "true" or "false"
            // the query expects.
            var endpoint = $"/v0/pix/key-pix?onlyActive={active.ToString().ToLower()}";
            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            // The typed Execute deserializes the error body too. That is why the code check below
            // can tell a structured error apart from an unreadable one.
            var response = this.restClient.Execute<PixKeyListResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(
                    response.ErrorException,
                    $"{logMessage} -- ErrorRef:{errorRef}",
                    $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}",
                    MethodBase.GetCurrentMethod(),
                    elapsedTime: timer.ElapsedMilliseconds
                );

                // Failed Pix calls never throw. If the error body carries its own code it is
                // returned as is; otherwise a placeholder with code "501" and all other fields
                // null is returned, so a non-empty code always marks a failure to callers.
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new PixKeyListResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            // A successful list is returned as the server sent it, including its own code field,
            // whatever that holds.
            return response.Data;
        }

        /// <summary>
        /// The request body is a default PixKeyCreateRequest, so the key created depends only on
        /// that type's defaults.
        /// </summary>
        public LetsBankApiBaseResponse PixKeyCreate(string accessToken)
        {
            var endpoint = string.Format($"/v0/pix/key-pix");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            // No key details are supplied by the caller; the body is serialized from a freshly
            // built default object.
            var jsonPayload = (new PixKeyCreateRequest()).Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            // The untyped Execute is used because the success body is never read. Only the error
            // body is parsed, and that is done by hand below.
            var response = this.restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // ATENCAO - PARA LIDAR COM OS ERROS TRATADOS RETORNADOS
                var errorResponse = response.Content.Deserialize<LetsBankApiBaseResponse>();
                // A readable error body with a code is returned as is. An empty, non-JSON or
                // code-less body falls back to the "501" placeholder, so the caller always
                // receives a non-null object.
                if (errorResponse != null && !string.IsNullOrEmpty(errorResponse.code))
                    return errorResponse;
                else
                    return new LetsBankApiBaseResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

            // Success is reported with a synthetic "200" code rather than from the response body.
            return new LetsBankApiBaseResponse("200");
        }

        /// <summary>
        /// The key text is put into the path as given; the voucher goes in a header for the Pix
        /// calls, not as a form parameter as in the 2fa calls.
        /// </summary>
        public LetsBankTransactionResponse PixKeyDelete(string accessToken, string voucher, string keyText)
        {
            // The key text becomes the last segment of the path exactly as given, so characters
            // such as "/" or "?" in it would change the requested URL.
            var endpoint = string.Format($"/v0/pix/key-pix/{keyText}");
            var restRequest = new RestRequest(endpoint, Method.Delete);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            // The voucher travels as a header here, while the token travels in Authorization; both
            // are sent on every delete.
            restRequest.AddHeader("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<LetsBankTransactionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // Same rule as the other Pix calls: a server code is kept, and anything else
                // becomes the "501" placeholder.
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new LetsBankTransactionResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }
        /// <summary>
        /// Returns null on any failure, so callers must null-check before use.
        /// </summary>
        public List<Pixkeytype> PixKeytypeList(string accessToken)
        {
            var endpoint = string.Format($"/v0/pix/key-pix/types");
            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            // The key types are read straight into a list. A success body that is not a JSON array
            // deserializes to null as well.
            var response = this.restClient.Execute<List<Pixkeytype>>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // Null is the only failure signal here. There is no placeholder object and no
                // exception.
                return null;
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Returns null on any failure; on success the single claim returned by the server.
        /// </summary>
        public PixKeyClaim PixKeyClaimFirst(string accessToken)
        {
            var endpoint = string.Format($"/v0/pix/claim");
            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            // The claim endpoint is read with GET as a single object, which a caller can later
            // pass to PixKeyClaimCancel.
            var response = this.restClient.Execute<PixKeyClaim>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // A null return can mean either a failed call or no claim, so the log entry is the
                // only way to tell them apart.
                return null;
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Opens an ownership claim for the given key id.
        /// </summary>
        public LetsBankTransactionResponse PixKeyClaim(string accessToken, string voucher, int keyId)
        {
            var endpoint = string.Format($"/v0/pix/claim");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            restRequest.AddHeader("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            // The claim type is fixed to "OWNERSHIP", so this method cannot open any other kind of
            // claim. Only the key id comes from the caller.
            var jsonPayload = (new PixKeyRequest(keyId, "OWNERSHIP")).Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<LetsBankTransactionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // A readable error with a code is passed through. Any other failure returns the
                // "501" placeholder with every other field null.
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new LetsBankTransactionResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// The claim id goes into the path of a PUT with no body.
        /// </summary>
        public LetsBankTransactionResponse PixKeyClaimConfirm(string accessToken, string voucher, int claimId)
        {
            // The int claim id is formatted into the path. For example, 42 gives
            // "/v0/pix/claim/confirmation/42".
            var endpoint = string.Format($"/v0/pix/claim/confirmation/{claimId}");
            var restRequest = new RestRequest(endpoint, Method.Put);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            // The voucher header is what ties this confirmation to an open two-factor session.
            // Without it the request goes out with no session reference.
            restRequest.AddHeader("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<LetsBankTransactionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new LetsBankTransactionResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }
        /// <summary>
        /// The whole claim object read earlier is sent back as the body of the cancel request.
        /// </summary>
        public LetsBankTransactionResponse PixKeyClaimCancel(string accessToken, string voucher, PixKeyClaim claim)
        {
            var endpoint = string.Format($"/v0/pix/claim/cancel");
            var restRequest = new RestRequest(endpoint, Method.Put);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            restRequest.AddHeader("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            // Every field the caller's claim object holds goes into the body, and the whole
            // payload is also written to the request log entry.
            var jsonPayload = claim.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<LetsBankTransactionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // Failure handling follows the shared Pix rule of a server code or the "501"
                // placeholder.
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new LetsBankTransactionResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// A PUT with no body; success is reported with a synthetic "200" code as in PixKeyCreate.
        /// </summary>
        public LetsBankApiBaseResponse PixAdhered(string accessToken)
        {
            var endpoint = string.Format($"/v0/pix/client/adhered-pix");
            var restRequest = new RestRequest(endpoint, Method.Put);
            // The form content type is sent although no form fields are added, so the PUT body is
            // empty.
            restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // ATENCAO - PARA LIDAR COM OS ERROS TRATADOS RETORNADOS
                var errorResponse = response.Content.Deserialize<LetsBankApiBaseResponse>();
                if (errorResponse != null && !string.IsNullOrEmpty(errorResponse.code))
                    return errorResponse;
                else
                    return new LetsBankApiBaseResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

            // Even when the server returns a body on success, it is discarded and replaced by the
            // "200" object.
            return new LetsBankApiBaseResponse("200");
        }

        /// <summary>
        /// Generates a dynamic QR code from the caller's request object.
        /// </summary>
        public PixDynamicQRCodeResponse PixQrCodeDynamic(string accessToken, PixDynamicQRCodeRequest request)
        {
            var endpoint = string.Format($"/v0/pix/receipt-transactions/qr-code/dynamic");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            var jsonPayload = request.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            // The dynamic QR response type is deserialized on failure as well, which lets the
            // detail check below read the server's text.
            var response = this.restClient.Execute<PixDynamicQRCodeResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // A "Pix key not found" detail is returned as soon as it is seen, even when code
                // is empty, so callers can tell that case apart from the generic "501" placeholder
                // below.
                if (response.Data != null && response.Data.detail != null && response.Data.detail.Contains("Pix key not found"))
                    return response.Data;

                // ATENCAO - PARA LIDAR COM OS ERROS TRATADOS RETORNADOS
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new PixDynamicQRCodeResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            // On success the generated QR data is returned as the server sent it.
            return response.Data;
        }

        /// <summary>
        /// Generates a static QR code; failures follow the code-or-"501" rule.
        /// </summary>
        public PixStaticQRCodeResponse PixQrCodeStatic(string accessToken, PixStaticQRCodeRequest request)
        {
            var endpoint = string.Format($"/v0/pix/receipt-transactions/qr-code/static");
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";
            var jsonPayload = request.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            // Unlike the dynamic variant, there is no key-not-found special case. Only the code
            // check decides what a failure returns.
            var response = this.restClient.Execute<PixStaticQRCodeResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // ATENCAO - PARA LIDAR COM OS ERROS TRATADOS RETORNADOS
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new PixStaticQRCodeResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            // The static QR body is returned unchanged on success.
            return response.Data;
        }

        /// <summary>
        /// The EMV text is escaped for the query string, and paymentDate is added only when
        /// non-empty.
        /// </summary>
        public PixQrCodeTranslateResponse PixQrCodeTranslate(string accessToken, string txCodeEmv, string paymentDate = null)
        {
            // EscapeDataString percent-encodes reserved characters. For example, a space becomes
            // "%20" and "=" becomes "%3D", so the EMV text survives as one query value.
            var endpoint = $"/v0/pix/pix-transactions/qr-code/translate-emv?txCodeEmv={System.Uri.EscapeDataString(txCodeEmv)}";
            if (!string.IsNullOrEmpty(paymentDate))
                endpoint += $"&paymentDate={paymentDate}";

            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            // The translated QR data is read into the typed response on success and on failure
            // alike.
            var response = this.restClient.Execute<PixQrCodeTranslateResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // ATENCAO - PARA LIDAR COM OS ERROS TRATADOS RETORNADOS
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new PixQrCodeTranslateResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            // A translated QR code is returned as parsed. Using its identifier for a later
            // transfer is left to the caller.
            return response.Data;
        }

        /// <summary>
        /// Pays a static QR code previously read by identifier; the voucher header ties the payment
        /// to an open two-factor session.
        /// </summary>
        public LetsBankTransactionResponse PixTransferByStaticQrCode(string accessToken, string voucher, string identifier, decimal documentValue, string paymentDate = null)
        {
            var endpoint = $"/v0/pix/pix-transactions/qr-code/static";
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            restRequest.AddHeader("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            // A null paymentDate is still assigned to the request. Whether it appears in the JSON
            // depends on the shared Serialize settings.
            var request = new PixTransferQrCodeRequest()
            {
                identifier = identifier,
                documentValue = documentValue,
                paymentDate = paymentDate
            };

            var jsonPayload = request.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            // The logged payload includes identifier, value and date, but not the voucher, which
            // travels only as a header.
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<LetsBankTransactionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // ATENCAO - PARA LIDAR COM OS ERROS TRATADOS RETORNADOS
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new LetsBankTransactionResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Same body as the static case, sent to the dynamic QR endpoint.
        /// </summary>
        public LetsBankTransactionResponse PixTransferByDynamicQrCode(string accessToken, string voucher, string identifier, decimal documentValue, string paymentDate = null)
        {
            // This path differs from the static transfer only in its last segment. The body,
            // headers and failure handling are the same.
            var endpoint = $"/v0/pix/pix-transactions/qr-code/dynamic";
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            restRequest.AddHeader("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var request = new PixTransferQrCodeRequest()
            {
                identifier = identifier,
                documentValue = documentValue,
                paymentDate = paymentDate
            };

            var jsonPayload = request.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<LetsBankTransactionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // ATENCAO - PARA LIDAR COM OS ERROS TRATADOS RETORNADOS
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new LetsBankTransactionResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Transfers to a Pix key; optional fields left null are still set on the request object
        /// and serialized according to ToJson's settings.
        /// </summary>
        public LetsBankTransactionResponse PixTransferByKey(string accessToken, string voucher, decimal documentValue, string keyTypePix, string textPixKey, string additionalInformations = null, string transferDate = null)
        {
            var endpoint = $"/v0/pix/pix-transactions/key-pix";
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            restRequest.AddHeader("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            // keyTypePix and textPixKey are passed through unvalidated. Matching the key type to
            // the key text is left to the server.
            var request = new PixTransferKeyRequest()
            {
                documentValue = documentValue,
                keyTypePix = keyTypePix,
                textPixKey = textPixKey,
                additionalInformations = additionalInformations,
                transferDate = transferDate
            };

            var jsonPayload = request.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<LetsBankTransactionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // A structured error is returned with its server code. An unreadable one becomes
                // the "501" placeholder.
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new LetsBankTransactionResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Transfers to a stored favored account by its numeric id.
        /// </summary>
        public LetsBankTransactionResponse PixTransferByBankAccount(string accessToken, string voucher, decimal documentValue, long accountFavoredId, string additionalInformations = null)
        {
            var endpoint = $"/v0/pix/pix-transactions/bank-account";
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            restRequest.AddHeader("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            // The favored account is referenced only by its long id, so the account details must
            // already be stored on the server side.
            var request = new PixTransferBankAccountRequest()
            {
                documentValue = documentValue,
                accountFavoredId = accountFavoredId,
                additionalInformations = additionalInformations
            };

            var jsonPayload = request.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<LetsBankTransactionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // ATENCAO - PARA LIDAR COM OS ERROS TRATADOS RETORNADOS
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new LetsBankTransactionResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Checks who owns a receiver key before transferring; the key text is escaped for the
        /// query.
        /// </summary>
        public PixReceiverKeyResponse PixCheckReceiverKey(string accessToken, string pixKeyType, string textPixKey)
        {
            // Only textPixKey is escaped. For example, "+5511999" becomes "%2B5511999", so a plus
            // sign is not read as a space, while pixKeyType is inserted as given.
            var endpoint = $"/v0/pix/pix-transactions/key-pix/receiver?pixKeyType={pixKeyType}&textPixKey={System.Uri.EscapeDataString(textPixKey)}";

            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<PixReceiverKeyResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // When the receiver lookup fails, the caller gets either the server's coded error
                // or the "501" placeholder, never null.
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new PixReceiverKeyResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Looks up one Pix entry by history code and source id.
        /// </summary>
        public PixTransactionDetailResponse PixTransactionDetail(string accessToken, int historyCode, string sourceId)
        {
            // Both values are written into the query unescaped. historyCode is an int, so it is
            // always digits, while sourceId is sent as the caller passes it.
            var endpoint = $"/v0/pix/pix-transactions/detail?historyCode={historyCode}&sourceId={sourceId}";

            var restRequest = new RestRequest(endpoint, Method.Get);
            // This GET declares a JSON content type even though it carries no body. The statement,
            // limit and schedule-cancel calls do the same.
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<PixTransactionDetailResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // Detail lookups follow the shared Pix failure mapping.
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new PixTransactionDetailResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Date strings are passed through unchanged, so their format is the caller's
        /// responsibility.
        /// </summary>
        public PixStatementListResponse PixTransactionStatementList(string accessToken, string beginDate, string endDate)
        {
            // The two dates are interpolated as they are. For example, "2024-03-01" and
            // "2024-03-31" give "?beginDate=2024-03-01&endDate=2024-03-31".
            var endpoint = $"/v0/pix/pix-transactions/statements?beginDate={beginDate}&endDate={endDate}";

            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            // The raw response is read so the body can be parsed as a list on success and as an
            // error object on failure, which a single typed Execute cannot do.
            var response = this.restClient.Execute(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // The error body is read as the list response type so its code and message fields
                // can be used. A body that cannot be read yields null and then the "501"
                // placeholder.
                var errorResponse = response.Content.Deserialize<PixStatementListResponse>();
                if (errorResponse != null && !string.IsNullOrEmpty(errorResponse.code))
                    return errorResponse;
                else
                    return new PixStatementListResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            // A successful statement comes back as a bare JSON array, so it is wrapped in a
            // response whose code stays unset; only Items carries the data.
            return new PixStatementListResponse() { Items = response.Content.Deserialize<List<PixStatement>>() };
        }

        /// <summary>
        /// Cancels a scheduled Pix identified by its source id; no voucher is sent.
        /// </summary>
        public PixScheduleCancelResponse PixScheduleCancel(string accessToken, string sourceId)
        {
            // The source id is placed in the path of a DELETE. No body and no voucher are sent for
            // a schedule cancellation.
            var endpoint = $"/v0/pix/pix-transactions/scheduled/{sourceId}";
            var restRequest = new RestRequest(endpoint, Method.Delete);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<PixScheduleCancelResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // ATENCAO - PARA LIDAR COM OS ERROS TRATADOS RETORNADOS
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new PixScheduleCancelResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Refunds part or all of an incoming Pix identified by sourceId, under a two-factor
        /// voucher.
        /// </summary>
        public LetsBankTransactionResponse PixReimbursement(string accessToken, string voucher, decimal reimbursementValue, string sourceId, string additionalInformations = null)
        {
            var endpoint = $"/v0/pix/pix-transactions/reimbursements";
            var restRequest = new RestRequest(endpoint, Method.Post);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            restRequest.AddHeader("voucher", voucher);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            // The refund amount is a decimal, like the other money fields in this class, and
            // sourceId names the incoming transaction being refunded.
            var request = new PixReimbursementRequest()
            {
                reimbursementValue = reimbursementValue,
                sourceId = sourceId,
                additionalInformations = additionalInformations
            };

            var jsonPayload = request.Serialize(true, true, false);
            restRequest.AddJsonBody(jsonPayload, "application/json");
            this.logger.WriteEvent($"{logMessage} -- Request", $"Content: {jsonPayload}");

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<LetsBankTransactionResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // ATENCAO - PARA LIDAR COM OS ERROS TRATADOS RETORNADOS
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new LetsBankTransactionResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Reads how much of the given transaction can still be refunded.
        /// </summary>
        public PixReimbursementLimitResponse PixReimbursementLimit(string accessToken, string sourceId)
        {
            // The source id goes into the query unescaped. The returned limit can be checked
            // before calling PixReimbursement with the same id.
            var endpoint = $"/v0/pix/pix-transactions/reimbursements/limits?sourceId={sourceId}";

            var restRequest = new RestRequest(endpoint, Method.Get);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Authorization", accessToken);
            var logMessage = $"LetsBank -- {endpoint} -- {restRequest.Method.ToString()}";

            var timer = Stopwatch.StartNew();
            var response = this.restClient.Execute<PixReimbursementLimitResponse>(restRequest);
            if (!response.IsSuccessful)
            {
                var errorRef = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{logMessage} -- ErrorRef:{errorRef}", $"ErrorRef:{errorRef}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);

                // Limit lookups use the same failure mapping, so a "501" code here means no
                // readable error body came back.
                if (response.Data != null && !string.IsNullOrEmpty(response.Data.code))
                    return response.Data;
                else
                    return new PixReimbursementLimitResponse() { code = "501", status = null, timestamp = null, title = null, detail = null, message = null, httpStatus = null };
            }

            this.logger.WriteEvent($"{logMessage} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), elapsedTime: timer.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// https://docs.developers-letsbank.com.br/docs/erros-tratados
        /// </summary>
        private string GetErrorDescription(string errorCode)
        {
            // Keys are matched exactly and case-sensitively; any code not listed yields null so
            // GetErrorMessage can fall back to the server's own text.
            switch (errorCode)
            {
                // Each case returns a fixed Portuguese sentence for one symbolic server error key.
                // Adding a key only needs a new case, because the caller treats null as "unknown".
                case "ACCOUNT_FAVORED_NOT_FOUND": return "Identidade associada ao Authorization não encontrada.";
                case "AUTHENTICITYTOKEN_INVALID": return "Token de autenticidade é inválido";
                case "BANK_ACCOUNT_NOT_FOUND": return "Conta bancária associada ao cliente não encontrada.";
                case "CLAIM_NOT_FOUND": return "Reivindicação não encontrada";
                case "CLIENT_NOT_FOUND": return "Cliente não encontrado ou inativo.";
                case "DETAIL_TRANSACTION_NOT_FOUND": return "Detalhes do lançamento não encontrado.";
                case "DISCOUNT_DUE_AFTER_DUEDATE": return "Data de desconto após a data de vencimento";
                case "ERROR_CONSULT_INFORMATION_QR_CODE_STATIC_TRANSLATER_REDIS": return "QR Code não encontrado com o identificador informado.";
                case "ERROR_CANNOT_PAY_IN_A_DIFFERENT_DATE": return "A data de pagamento passada é diferente da utilizada para realizar no serviço de tradução do QR Code(Traduzir QR Code)";
                case "ERROR_EMV_INVALID_IN_MULTILIQ": return "QR Code inválido ou não encontrado.";
                // Two distinct keys map to the same sentence here, so the text alone does not show
                // whether a static or a dynamic QR code failed.
                case "ERROR_GENERATION_DYNAMIC_QR_CODE_EMV": return "Erro na geração do QR Code no BACEN";
                case "ERROR_GENERATION_STATIC_QR_CODE_EMV": return "Erro na geração do QR Code no BACEN";
                case "ERROR_INSERTING_KEY_CLAIM_IN_DICT": return "Erro ao registrar reivindicação no DICT BACEN";
                case "ERROR_INSUFFICIENT_BALANCE": return "Saldo insuficiente para a transação.";
                case "ERROR_MIN_VALUE": return "Valor da transação menor que o valor mínimo aceitável.";
                case "ERROR_MAX_VALUE": return "Valor da transação maior que valor máximo por operação limitado ao cliente.";
                case "ERROR_MAX_DAILY_VALUE": return "Valor da transação somado as transações realizadas no dia ultrapassa o limite diário do cliente para a operação.";
                case "ERROR_MAX_MONTH_VALUE": return "Valor da transação somado as transações realizadas no mês ultrapassa o limite mensal do cliente para a operação.";
                case "ERROR_PAYMENT_DATE_BEFORE_TODAY": return "A data de pagamento passada é anterior à data atual.";
                case "ERROR_PAYMENT_DATE_AFTER_EXPIRATION_DATE": return "A data de pagamento passada é posterior à data de expiração do QR Code.";
                case "ERROR_QR_CODE_EXPIRED": return "QR Code expirado.";
                case "ERROR_SENT_TRANSACTION_TO_MULTILIQ": return "Transação rejeitada na integração com o BACEN.";
                case "IDENTITY_NOT_FOUND": return "Identidade do cliente não encontrada";
                case "INVALID_CNPJ": return "CNPJ utilizado para a criação da chave é inválido ou não é o CNPJ do titular da conta.";
                case "INVALID_EMAIL": return "Email utilizado para criação da chave é inválido.";
                case "INVALID_HISTORY_CODE": return "Código de histórico informado é inválido";
                case "INVALID_PAYMENT_AMOUNT": return "Valor da transferência não é igual ao valor do documento no QR Code.";
                case "INVALID_PHONE": return "Número de telefone utilizado para criação da chave é inválido.";
                case "INVALID_VALIDITY_AFTER_DUE_DATE": return "Data de expiração após vencimento é inválida";
                case "KEY_ALREADY_REGISTERED": return "Chave já cadastrada para o cliente.";
                case "KEY_TYPE_NOT_INFORMED": return "O tipo da chave não foi informado.";
                case "MANDATORY_FIELDS_DEBTOR_DOCUMENT_NUMBER": return "Obrigatoriedade do documento do devedor";
                case "MANDATORY_FIELDS_DEBTOR_INFORMATIONS": return "Obrigatoriedade dos dados do devedor";
                case "MANDATORY_FIELDS_DEBTOR_NAME": return "Obrigatoriedade do nome do devedor";
                case "NUMBER_KEY_EXCEEDED": return "Limite de chaves cadastrada foi atingido.";
                case "PIX_KEY_NOT_FOUND": return "Chave PIX não encontrada.";
                // The duplicate window of five minutes is part of the shown message text only;
                // nothing in this class enforces or checks it.
                case "TRANSACTION_ALREADY_PERFORM": return "Transação com as mesmas informações(Valor e recebedor) foi realizada no espaço de tempo de até 5 minutos.";
            }

            // Null is the signal for an unmapped key. Null or empty input also reaches this line,
            // because no case matches it.
            return null;
        }

        /// <summary>
        /// Turns a failed response into a user-facing Portuguese message; errorResponse must not be
        /// null.
        /// </summary>
        public string GetErrorMessage(LetsBankApiBaseResponse errorResponse)
        {
            // The error key is looked up first in code and then in message, because the server may
            // put the symbolic name in either field.
            var description = this.GetErrorDescription(errorResponse.code);
            // For example, {code: "500", message: "ERROR_QR_CODE_EXPIRED"} misses on code and then
            // finds the expired-QR sentence through message.
            if (string.IsNullOrEmpty(description))
                description = this.GetErrorDescription(errorResponse.message);
            // With no known mapping the detail text is preferred, then message; if both are empty
            // the result is the empty or null message.
            if (string.IsNullOrEmpty(description))
            {
                // For the "501" placeholder built elsewhere in this class, code maps to nothing
                // and detail and message are both null, so this returns null.
                if (string.IsNullOrEmpty(errorResponse.detail))
                    return errorResponse.message;
                // Any non-empty detail wins over message when no key matched. For example, detail
                // "Pix key not found" is returned verbatim.
                return errorResponse.detail;
            }

            // A mapped description always takes precedence over detail and message, whichever of
            // code or message produced it.
            return description;
        }
    }
}
