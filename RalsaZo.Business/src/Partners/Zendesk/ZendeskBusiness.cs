/*
 * Collects the collaborators and settings for work with Zendesk: logging, configuration, AWS and
 * cache helpers, store and person-attribute data access, install-summary and company business
 * logic, and an HttpClient supplied by the caller. The constructor stores each one and reads five
 * ZENDESK_* settings into readonly fields, so the domain, credentials and tokens stay fixed for
 * the instance's life.
 */
using System.Net.Http;
using RalsaZo.Utils;
using RalsaZo.Business.Configuration;
using RalsaZo.DataAccess;
using RalsaZo.Business.Person;
using RalsaZo.DataAccess.Person;

namespace RalsaZo.Business.Partners.Zendesk
{
    public class ZendeskBusiness
    {
        private readonly ILoggerFennovio loggerFennovio;

        private readonly IConfigurationFennovio configurationFennovio;

        private readonly AwsFennovio awsFennovio;

        private readonly CacheFennovio cacheFennovio;

        private readonly UpStoreDataAccess upStoreDataAccess;

        private readonly InstallSummaryInfoBusiness installSummaryInfoBusiness;

        private readonly PersonAttributeDataAccess personAttributeDataAccess;

        private readonly CompanyBusiness companyBusiness;

        /// <summary>
        /// Taken as given from the caller rather than created from IHttpClientFactory, so its
        /// lifetime and configuration belong to whoever registers or passes it.
        /// </summary>
        private readonly HttpClient httpClient;

        private readonly string ApiDomain;

        private readonly string ApiUser;

        private readonly string ApiPass;

        private readonly string ApiToken;

        private readonly string ApiRestToken;

        /// <summary>
        /// Fixed by its initializer and not read from configuration, unlike the ZENDESK_* values.
        /// </summary>
        private readonly int ApiAttributeType = 67;

        /// <summary>
        /// Composite format string with one placeholder. Formatted with string.Format and an
        /// argument of 42, it becomes ZendeskLastUse-42, giving one key per argument value.
        /// </summary>
        private readonly string ZendeskCacheKey = "ZendeskLastUse-{0}";

        public ZendeskBusiness(ILoggerFennovio loggerFennovio,
                                IConfigurationFennovio configurationFennovio,
                                AwsFennovio awsFennovio,
                                CacheFennovio cacheFennovio,
                                UpStoreDataAccess upStoreDataAccess,
                                InstallSummaryInfoBusiness installSummaryInfoBusiness,
                                PersonAttributeDataAccess personAttributeDataAccess,
                                CompanyBusiness companyBusiness,
                                HttpClient httpClient)
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.awsFennovio = awsFennovio;
            this.cacheFennovio = cacheFennovio;
            this.upStoreDataAccess = upStoreDataAccess;
            this.installSummaryInfoBusiness = installSummaryInfoBusiness;
            this.personAttributeDataAccess = personAttributeDataAccess;
            this.companyBusiness = companyBusiness;
            this.httpClient = httpClient;
            // Each setting is read once with the same two extra arguments, null and true, and kept
            // for the instance's lifetime.
            this.ApiDomain = configurationFennovio.GetString("ZENDESK_URL", null, true);
            this.ApiUser = configurationFennovio.GetString("ZENDESK_USER", null, true);
            this.ApiPass = configurationFennovio.GetString("ZENDESK_PASS", null, true);
            this.ApiToken = configurationFennovio.GetString("ZENDESK_TOKEN", null, true);
            this.ApiRestToken = configurationFennovio.GetString("ZENDESK_API_TOKEN", null, true);
        }
    }
}
