/*
 * Gathers, through its constructor, the logging, configuration, storage, cache, mail, data-access
 * and business collaborators that partner operations need, and holds each in a readonly field. The
 * constructor also derives three values: a named HttpClient from the injected factory, and a base
 * URL and a service token from configuration. Because everything is fixed at construction, every
 * later member of an instance sees the same client, URL and token for that instance's whole life.
 */
using RalsaZo.Common.Interfaces;
using System.Net.Http;
using RalsaZo.Utils;
using RalsaZo.DataAccess.Partners;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Person;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Fiscal;
using RalsaZo.Business.Security;
using RalsaZo.Business.General;
using RalsaZo.Business.Queue;
using RalsaZo.Business.Person;
using RalsaZo.Business.Fiscal;



namespace RalsaZo.Business.Partners.Brabedor
{

    public class BrabedorBusiness
    {
        /// <summary>
        /// Public constant naming the factory client requested in the constructor.
        /// IHttpClientFactory applies only the settings registered under this exact name, so
        /// renaming it here without renaming the registration yields a client with default
        /// settings.
        /// </summary>
        public const string HttpClientName = "BrabedorCpe";

        private readonly ILoggerFennovio loggerFennovio;

        private readonly IConfigurationFennovio configurationFennovio;

        /// <summary>
        /// Created once per instance from the factory rather than injected directly, unlike the
        /// HttpClient that the Zendesk classes receive as a constructor argument.
        /// </summary>
        private readonly HttpClient httpClient;
        
        private readonly DatabaseFennovio databaseFennovio;

        private readonly AwsFennovio awsFennovio;
        
        private readonly CacheFennovio cacheFennovio;
        
        private readonly SmtpFennovio smtpFennovio;

        private readonly BrabedorDataAccess brabedorDataAccess;

        /// <summary>
        /// The full name pins this field to the type in the Configuration namespace. Both that
        /// namespace and RalsaZo.DataAccess.Fiscal are imported, so a short name could be
        /// ambiguous.
        /// </summary>
        private readonly RalsaZo.DataAccess.Configuration.FiscalDataAccess fiscalDataAccess;

        private readonly CompanyDataAccess companyDataAccess;

        private readonly UpStoreDataAccess upStoreDataAccess;
        
        private readonly InvoiceDataAccess invoiceDataAccess;

        private readonly PartnersDataAccess partnersDataAccess;

        private readonly UserBusiness userBusiness;

        private readonly CredentialInformationBusiness credentialInformationBusiness;

        private readonly EmailLogBusiness emailLogBusiness;

        private readonly CompanyConfigurationDataAccess companyConfigurationDataAccess;

        private readonly CompanyRelatedDataAccess companyRelatedDataAccess;

        private readonly UserQueueBusiness userQueueBusiness;

        private readonly PersonBusiness personBusiness;

        private readonly ClientBusiness clientBusiness;

        private readonly CnpjCpfServiceMediator cnpjCpfServiceMediator;

        private readonly InvoiceIssuerMediator invoiceIssuerMediator;

        private readonly BrabedorComosApiClient brabedorComosApiClient;

        private readonly IPLocationFennovio ipLocationFennovio;

        private readonly InvoiceBusiness invoiceBusiness;

        /// <summary>
        /// Filled in the constructor from the ApiAuthorizationUrl setting, with serviceToken below
        /// filled from ServiceAuthToken. Being readonly, a changed setting reaches only instances
        /// built after the change.
        /// </summary>
        private readonly string urlBase;

        private readonly string serviceToken;

        /// <summary>
        /// Set by its initializer before the constructor body runs, and neither injected nor read
        /// from configuration.
        /// </summary>
        private readonly string redisKeyPrefix = "accessCompany";

        /// <summary>
        /// Only httpClientFactory and configurationFennovio are dereferenced here, so a null for
        /// either throws during construction. The other arguments are stored as given.
        /// </summary>
        public BrabedorBusiness(
            ILoggerFennovio loggerFennovio, 
            IConfigurationFennovio configurationFennovio, 
            IHttpClientFactory httpClientFactory,
            DatabaseFennovio databaseFennovio,
            AwsFennovio awsFennovio,
            CacheFennovio cacheFennovio,
            SmtpFennovio smtpFennovio,
            BrabedorDataAccess brabedorDataAccess,
            RalsaZo.DataAccess.Configuration.FiscalDataAccess fiscalDataAccess,
            CompanyDataAccess companyDataAccess,
            UpStoreDataAccess upStoreDataAccess,
            InvoiceDataAccess invoiceDataAccess,
            PartnersDataAccess partnersDataAccess,
            UserBusiness userBusiness,
            CredentialInformationBusiness credentialInformationBusiness,
            EmailLogBusiness emailLogBusiness,
            CompanyConfigurationDataAccess companyConfigurationDataAccess,
            CompanyRelatedDataAccess companyRelatedDataAccess,
            UserQueueBusiness userQueueBusiness,
            PersonBusiness personBusiness,
            ClientBusiness clientBusiness,
            CnpjCpfServiceMediator cnpjCpfServiceMediator,
            InvoiceIssuerMediator invoiceIssuerMediator,
            BrabedorComosApiClient brabedorComosApiClient,
            IPLocationFennovio ipLocationFennovio, 
            InvoiceBusiness invoiceBusiness)
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.httpClient = httpClientFactory.CreateClient(HttpClientName);
            this.databaseFennovio = databaseFennovio;
            this.awsFennovio = awsFennovio;
            this.cacheFennovio = cacheFennovio;
            this.smtpFennovio = smtpFennovio;
            this.brabedorDataAccess = brabedorDataAccess;
            this.fiscalDataAccess = fiscalDataAccess;
            this.companyDataAccess = companyDataAccess;
            this.upStoreDataAccess = upStoreDataAccess;
            this.invoiceDataAccess = invoiceDataAccess;
            this.partnersDataAccess = partnersDataAccess;
            this.userBusiness = userBusiness;
            this.credentialInformationBusiness = credentialInformationBusiness;
            this.emailLogBusiness = emailLogBusiness;
            this.companyConfigurationDataAccess = companyConfigurationDataAccess;
            this.companyRelatedDataAccess = companyRelatedDataAccess;
            this.userQueueBusiness = userQueueBusiness;
            this.personBusiness = personBusiness;
            this.clientBusiness = clientBusiness;
            this.cnpjCpfServiceMediator = cnpjCpfServiceMediator;
            this.invoiceIssuerMediator = invoiceIssuerMediator;
            this.brabedorComosApiClient = brabedorComosApiClient;
            this.ipLocationFennovio = ipLocationFennovio;
            this.urlBase = configurationFennovio.GetString("ApiAuthorizationUrl");
            this.serviceToken = configurationFennovio.GetString("ServiceAuthToken");
            this.invoiceBusiness = invoiceBusiness;
        }
    }
}
