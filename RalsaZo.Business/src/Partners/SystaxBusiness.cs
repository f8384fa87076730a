/*
 * Obtains a token from the PartnersEnum.Systax partner and keeps it with the company's stored
 * account. The constructor loads that account from partner config through PartnersBusiness into
 * _account, and SystaxAuth and CreateUser both change it. Each of them fills in email and user
 * name only when missing, sends a RestSharp POST with all values as query-string parameters, and
 * lets NonError turn an error field in the body into an exception. It then copies the returned
 * token and a redirect URL into _account. Only CreateUser saves the account; SystaxAuth leaves its
 * changes in memory, where AccountGet can read them.
 */
using System;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Systax;
using RalsaZo.Utils;
using RestSharp;

namespace RalsaZo.Business.Partners
{
    public class SystaxBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersBusiness partnersBusiness;
        /// <summary>
        /// Never null once the constructor has run, because AccountLoad falls back to an empty
        /// Account; SetAccount and both request builders dereference it without checks.
        /// </summary>
        private Account _account;

        /// <summary>
        /// Read once per instance from configuration and used as the base URL of every RestClient
        /// this class creates.
        /// </summary>
        private readonly string url = RalsaZo.Library.Configuration.GetString("Systax:Url");
        private readonly string client_id = RalsaZo.Library.Configuration.GetString("Systax:ClientID");
        private readonly string client_secret = RalsaZo.Library.Configuration.GetString("Systax:ClientSecret");
        private readonly string redirect_url = RalsaZo.Library.Configuration.GetString("Systax:RedirectUrl");

        /// <summary>
        /// Template in which each [TOKEN] occurrence is replaced by the token from the authorize
        /// response.
        /// </summary>
        private readonly string systax_redirect_url = RalsaZo.Library.Configuration.GetString("Systax:T2:Bot");

        public SystaxBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = new PartnersBusiness(this.installAttributes, this.logger);

            // Runs in the constructor so that every public method finds _account already
            // populated.
            AccountLoad();
        }

        private void AccountLoad()
        {
            var config = this.partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Systax);
            if (!string.IsNullOrEmpty(config?.ConfigJson))
            {
                // Reached only when a config row exists with non-empty JSON; otherwise _account
                // stays null until the fallback below.
                _account = JsonHelper.Deserialize<Account>(config.ConfigJson);
            }

            if (_account == null)
            {
                _account = new Account();
            }
        }

        public Account AccountGet()
        {
            return _account;
        }

        public void SystaxAuth(string email, string userName)
        {
            // Stored values take priority, so the arguments matter only for an account that has no
            // email or user name yet.
            SetAccount(email, userName);

            var request = new RestRequest("Classes/oauth/authorize.php", Method.Post);
            var paramType = ParameterType.QueryString;
            // The final true asks RestSharp to URL-encode the value, which matters for emails and
            // names with special characters.
            request.AddParameter("client_id", client_id, paramType, true);
            request.AddParameter("client_secret", client_secret, paramType, true);
            request.AddParameter("redirect_uri", redirect_url, paramType, true);
            request.AddParameter("scope", "t2", paramType, true);
            request.AddParameter("email", _account.Email, paramType, true);
            request.AddParameter("user_name", _account.UserName, paramType, true);
            request.AddParameter("master", "yes", paramType, true);
            
            var response = GetApiClient().Execute(request);
            // Runs before the status check, so an error field in the body becomes the exception
            // message even when the HTTP status also signals failure.
            NonError(response.Content);
            
            if (!response.IsSuccessful)
            {
                throw new Exception($"StatusCode {response.StatusCode} - Content {response.Content}");
            }

            var authResponse = JsonHelper.Deserialize<AuthResponse>(response.Content);
            _account.Token = authResponse.token;
            // The token is kept raw in Token and embedded in UrlRedirect by plain string
            // replacement of the [TOKEN] placeholder.
            _account.UrlRedirect = systax_redirect_url.Replace("[TOKEN]", authResponse.token);
        }

        public void CreateUser(string email, string userName)
        {
            SetAccount(email, userName);

            var request = new RestRequest("Classes/oauth/authorize.php", Method.Post);
            var paramType = ParameterType.QueryString;
            request.AddParameter("client_id", client_id, paramType, true);
            request.AddParameter("client_secret", client_secret, paramType, true);
            request.AddParameter("redirect_uri", redirect_url, paramType, true);
            request.AddParameter("scope", "t2", paramType, true);
            request.AddParameter("email", _account.Email, paramType, true);
            request.AddParameter("user_name", _account.UserName, paramType, true);
            request.AddParameter("master", "yes", paramType, true);
            // Same request as SystaxAuth plus this flag, and unlike SystaxAuth the resulting
            // account is saved afterwards.
            request.AddParameter("create_user", "yes", paramType, true);
            
            var response = GetApiClient().Execute(request);
            NonError(response.Content);

            if (!response.IsSuccessful)
            {
                throw new Exception($"StatusCode {response.StatusCode} - Content {response.Content}");
            }

            var authResponse = JsonHelper.Deserialize<AuthResponse>(response.Content);
            _account.Token = authResponse.token;
            _account.UrlRedirect = systax_redirect_url.Replace("[TOKEN]", authResponse.token);
            // Persists email, user name, token and redirect URL together as the partner config
            // JSON.
            OnlySave(_account);
        }

        private void SetAccount(string email, string userName)
        {
            // If either field is empty, both are overwritten as a pair, so a stored email with an
            // empty user name is replaced along with it.
            if (string.IsNullOrEmpty(_account.Email) || string.IsNullOrEmpty(_account.UserName))
            {
                _account.Email = email;
                _account.UserName = userName;
            }
        }

        private void NonError(string content)
        {
            // An empty body is left to the IsSuccessful check in the caller.
            if (string.IsNullOrEmpty(content)) return;

            AuthResponse authResponse = null;

            try
            {
                // A body that is not AuthResponse JSON is ignored here rather than treated as an
                // error.
                authResponse = JsonHelper.Deserialize<AuthResponse>(content);
            }
            catch
            {
                // Nothing to do
            }

            if (authResponse != null && !string.IsNullOrEmpty(authResponse.error))
            {
                throw new Exception(authResponse.error);
            }
        }

        private void OnlySave(Account account)
        {
            var configJson = JsonHelper.Serialize(account, true);
            // Writes the JSON as the PartnersEnum.Systax config entry, passing null for the last
            // argument.
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Systax, configJson, null);
        }

        private RestClient GetApiClient()
        {
            // A new client is built for each request, always against the configured base URL.
            return new RestClient(url);
        }
    }
}
