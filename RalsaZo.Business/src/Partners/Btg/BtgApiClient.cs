/*
 * Wraps a partner's OAuth2 token endpoint and its account API over RestSharp. The constructor
 * reads credentials and base URLs from configuration and builds two clients: one with HTTP Basic
 * client credentials for token calls, and one with no authenticator for data calls. A caller first
 * sends the user to the authorization link, exchanges the returned code for tokens, renews them
 * with the refresh token, and passes an access token into every data method, which attaches it as
 * a Bearer header. Each call is timed with a Stopwatch and logged. No method throws for a failed
 * response; each logs a GUID error reference and returns whatever deserialized, which may be null.
 */
namespace RalsaZo.Business.Partners.Btg
{
    using RalsaZo.Library;
    using RalsaZo.Models.Partners.Btg;
    using RalsaZo.Utils;
    using RestSharp;
    using RestSharp.Authenticators;
    using RestSharp.Authenticators.OAuth2;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;

    public class BtgApiClient
    {
        /// <summary>
        /// Carries HTTP Basic credentials built from clientId and clientSecret; both /oauth2/token
        /// calls go through it, and their JSON bodies carry no client credentials of their own.
        /// </summary>
        private RestClient restClientToken;
        /// <summary>
        /// Has no default authenticator, so every data request sets its own Bearer authenticator
        /// from the token argument.
        /// </summary>
        private RestClient restClientApi;
        private readonly Erp.Interfaces.Logging.ILogger logger;
        private readonly string clientId;
        private readonly string clientSecret;
        private readonly string redirectUri;
        /// <summary>
        /// Read from the same key as the token client's base URL, so the authorization link and the
        /// token calls share one host.
        /// </summary>
        private readonly string urlClient;

        public BtgApiClient(Erp.Interfaces.Logging.ILogger logger)
        {
            this.logger = logger;
            this.clientId = Configuration.GetString("Btg:client_id");
            this.clientSecret = Configuration.GetString("Btg:client_secret");
            this.redirectUri = Configuration.GetString("Btg:redirectUri");
            this.urlClient = Configuration.GetString("Btg:UrlClientToken");

            // The Basic authenticator is attached at client level, so it is added to every request
            // sent through restClientToken without any per-request setup.
            this.restClientToken = new RestClient(new RestClientOptions(Configuration.GetString("Btg:UrlClientToken")) { Authenticator = new HttpBasicAuthenticator(this.clientId, this.clientSecret) });
            this.restClientToken.AddDefaultHeader("Content-Type", "application/json");

            this.restClientApi = new RestClient(Configuration.GetString("Btg:UrlClientApi"));
        }

        public string GetAuthorizationUrl()
        {
            // Space-separated scopes asking for read-only access to accounts and authorized direct
            // debits, plus openid.
            var scope = "empresas.btgpactual.com/accounts.readonly empresas.btgpactual.com/authorized-direct-debits.readonly openid";
            // prompt=login is the OpenID Connect value that asks the authorization server to show
            // its login screen even when a session exists.
            var prompt = "login";
            // The server returns the user to redirectUri with a code for TokenGet; OAuth2 requires
            // the redirect_uri sent with that code to match this one, and both come from the same
            // field.
            var url = $"{this.urlClient}/oauth2/authorize?client_id={clientId}&response_type=code&redirect_uri={redirectUri}&scope={scope}&prompt={prompt}";
            return url;
        }

        /// <summary>
        /// Exchanges an authorization code for tokens. On failure it returns response.Data, which
        /// may be null, so callers must check before reading tokens.
        /// </summary>
        public TokenResponse TokenGet(string code)
        {
            var resource = string.Format("/oauth2/token");
            var request = new RestRequest(resource, Method.Post);
            // Builds the log title from the path and verb, for example "Btg -- /oauth2/token --
            // Post"; every method here uses the same pattern.
            string kibana = $"Btg -- {resource} -- {request.Method.ToString()}";

            // Grant type "authorization_code" plus the same redirectUri that GetAuthorizationUrl
            // placed in the link.
            var json = JsonHelper.Serialize(new TokenRequest(code, "authorization_code", redirectUri));
            request.AddJsonBody(json);
            // The request body holds the authorization code, so only a placeholder is logged.
            logger.WriteEvent($"{kibana} -- Request", "Content: <redacted>");

            Stopwatch sw = Stopwatch.StartNew();

            var response = this.restClientToken.Execute<TokenResponse>(request);
            if (!response.IsSuccessful)
            {
                // The same GUID goes into the log title and the detail text, so the two can be
                // matched when searching the logs.
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            // For the token calls the success log records only the status code, leaving the
            // response body, which holds the tokens, out of the logs.
            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Same flow as TokenGet but with grant type "refresh_token" and no redirect URI; it relies
        /// on the same Basic credentials on restClientToken.
        /// </summary>
        public TokenResponse TokenRefresh(string refreshToken)
        {
            var resource = string.Format("/oauth2/token");
            var request = new RestRequest(resource, Method.Post);
            string kibana = $"Btg -- {resource} -- {request.Method.ToString()}";

            var json = JsonHelper.Serialize(new RefreshTokenRequest(refreshToken, "refresh_token"));
            request.AddJsonBody(json);
            logger.WriteEvent($"{kibana} -- Request", "Content: <redacted>");

            Stopwatch sw = Stopwatch.StartNew();

            var response = this.restClientToken.Execute<TokenResponse>(request);
            if (!response.IsSuccessful)
            {
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Returns one Account. It first lets RestSharp bind the body to an Account; when that
        /// leaves Data null, it parses the raw content as a list and takes the first element.
        /// </summary>
        public Account ListAccountWithAccess(string token)
        {

            var resource = string.Format("/v1/accounts");
        
            var request = new RestRequest(resource, Method.Get);
            request.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token, "Bearer");
            string kibana = $"Btg -- {resource} -- {request.Method.ToString()}";

            Stopwatch sw = Stopwatch.StartNew();

            var response = this.restClientApi.Execute<Account>(request);
            // Checks only the HTTP status code, so a 2xx reply whose body could not bind to a
            // single Account still reaches the list fallback below.
            if (!response.IsSuccessStatusCode)
            {
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);

            if(response.Data != null)
            {
                return response.Data;
            }

            // Content "[{...},{...}]" yields the first account; "[]" or empty content yields null.
            var account = !string.IsNullOrEmpty(response.Content) ? JsonHelper.Deserialize<List<Account>>(response.Content) : null;
            var accountFistOrDefault = account?.FirstOrDefault();
            accountFistOrDefault = (accountFistOrDefault == null ? null : accountFistOrDefault);

            return accountFistOrDefault;
        }

        public Account GetAccountById(string token, string accountId)
        {

            // accountId is placed into the path as given.
            var resource = string.Format($"/v1/accounts/{accountId}");

            var request = new RestRequest(resource, Method.Get);
            request.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token, "Bearer");
            string kibana = $"Btg -- {resource} -- {request.Method.ToString()}";

            Stopwatch sw = Stopwatch.StartNew();

            var response = this.restClientApi.Execute<Account>(request);
            if (!response.IsSuccessful)
            {
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Returns balances for every account the token covers, bound directly to a list.
        /// </summary>
        public List<AccountBalance> GetBalancesWithAccess(string token)
        {
            var resource = string.Format("/v1/accounts/balances");

            var request = new RestRequest(resource, Method.Get);
            request.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token, "Bearer");
            string kibana = $"Btg -- {resource} -- {request.Method.ToString()}";

            Stopwatch sw = Stopwatch.StartNew();

            var response = this.restClientApi.Execute<List<AccountBalance>>(request);
            if (!response.IsSuccessful)
            {
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return response.Data;
        }

        public AccountBalance GetBalanceById(string token, string accountId)
        {
            var resource = string.Format($"/v1/accounts/{accountId}/balances");

            var request = new RestRequest(resource, Method.Get);
            request.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token, "Bearer");
            string kibana = $"Btg -- {resource} -- {request.Method.ToString()}";

            Stopwatch sw = Stopwatch.StartNew();

            var response = this.restClientApi.Execute<AccountBalance>(request);
            if (!response.IsSuccessful)
            {
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// Returns statements for every account the token covers. The date strings are forwarded
        /// unchanged, so their format must already be what the API accepts.
        /// </summary>
        public List<AccountStatement> GetStatementsWithAccess(string token, string startDate, string endDate)
        {
            var resource = string.Format("/v1/accounts/statements");

            var request = new RestRequest(resource, Method.Get);
            request.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token, "Bearer");

            // Each bound is added only when non-empty; with both empty the request carries no date
            // filter and the server's default range applies.
            if(!string.IsNullOrEmpty(startDate))
            {
                request.AddQueryParameter("startDate", startDate);
            }

            if (!string.IsNullOrEmpty(endDate))
            {
                request.AddQueryParameter("endDate", endDate);
            }

            string kibana = $"Btg -- {resource} -- {request.Method.ToString()}";

            Stopwatch sw = Stopwatch.StartNew();

            var response = this.restClientApi.Execute<List<AccountStatement>>(request);
            if (!response.IsSuccessful)
            {
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return response.Data;
        }

        public AccountStatement GetStatementById(string token, string accountId, string startDate, string endDate)
        {
            var resource = string.Format($"/v1/accounts/{accountId}/statements");

            var request = new RestRequest(resource, Method.Get);
            request.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token, "Bearer");

            if (!string.IsNullOrEmpty(startDate))
            {
                request.AddQueryParameter("startDate", startDate);
            }

            if (!string.IsNullOrEmpty(endDate))
            {
                request.AddQueryParameter("endDate", endDate);
            }

            string kibana = $"Btg -- {resource} -- {request.Method.ToString()}";

            Stopwatch sw = Stopwatch.StartNew();

            var response = this.restClientApi.Execute<AccountStatement>(request);
            if (!response.IsSuccessful)
            {
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// status is an optional query filter, sent only when non-empty.
        /// </summary>
        public DDA GetDDAByCompanyId(string token, string companyId, string status)
        {
            var resource = string.Format($"/v1/companies/{companyId}/authorized-direct-debits");

            var request = new RestRequest(resource, Method.Get);
            request.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token, "Bearer");

            if (!string.IsNullOrEmpty(status))
            {
                request.AddQueryParameter("status", status);
            }

            string kibana = $"Btg -- {resource} -- {request.Method.ToString()}";

            Stopwatch sw = Stopwatch.StartNew();

            var response = this.restClientApi.Execute<DDA>(request);
            if (!response.IsSuccessful)
            {
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                return response.Data;
            }

            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return response.Data;
        }

        /// <summary>
        /// The endpoint answers with an envelope object, so the body is bound to BaseDDADebit and
        /// its data list is returned.
        /// </summary>
        public List<DDADebit> GetDDADebit(string token, string companyId, string authorizedDirectDebitId)
        {
            var resource = string.Format($"/v1/companies/{companyId}/authorized-direct-debits/{authorizedDirectDebitId}/debits");

            var request = new RestRequest(resource, Method.Get);
            request.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(token, "Bearer");
            
            string kibana = $"Btg -- {resource} -- {request.Method.ToString()}";

            Stopwatch sw = Stopwatch.StartNew();

            var response = this.restClientApi.Execute<BaseDDADebit>(request);
            if (!response.IsSuccessful)
            {
                string error = Guid.NewGuid().ToString();
                this.logger.WriteError(response.ErrorException, $"{kibana} -- ErrorRef:{error}", $"ErrorRef:{error}; StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
                // The null-conditional yields null when nothing deserialized, on both the failure
                // and the success path.
                return response.Data?.data;
            }

            logger.WriteEvent($"{kibana} -- OK", $"StatusCode: {response.StatusCode}; Content: {response.Content}", MethodBase.GetCurrentMethod(), sw.ElapsedMilliseconds);
            return response.Data?.data;
        }
    }
}
