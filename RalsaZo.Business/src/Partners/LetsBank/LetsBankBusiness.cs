/*
 * Gathers the services and data-access objects that LetsBank partner operations rely on, receiving
 * each through the constructor and keeping it in a read-only field. The constructor also builds
 * its own LetsBankApiClient from the logger, configuration and HTTP client it receives, so the API
 * client uses those same instances. Constants fix the partner identity, a name prefix and a
 * payment-type alias for the class's members.
 */
namespace RalsaZo.Business.Partners.LetsBank
{
    using RalsaZo.Business.Configuration;
    using RalsaZo.Business.Financial;
    using RalsaZo.Business.Person;
    using RalsaZo.Common.Interfaces;
    using RalsaZo.DataAccess.Configuration;
    using RalsaZo.DataAccess.Financial;
    using RalsaZo.DataAccess.Partners;
    using RalsaZo.DataAccess.Person;
    using RalsaZo.Models.Partners;
    using RalsaZo.Utils;
    using System.Net.Http;

    public class LetsBankBusiness
    {
        /// <summary>
        /// The null initializers are always replaced, because the constructor assigns every field;
        /// readonly means no member can reassign them after construction.
        /// </summary>
        private readonly IConfigurationFennovio configurationFennovio = null;
        private readonly AwsFennovio awsFennovio = null;
        private readonly PdfFennovio pdfFennovio = null;
        private readonly CacheFennovio cacheFennovio = null;
        private readonly PartnersBusiness partnersBusiness = null;
        /// <summary>
        /// Unlike the other dependencies, this one is not a constructor parameter; the constructor
        /// creates it itself.
        /// </summary>
        private readonly LetsBankApiClient apiClient = null;
        private readonly BilletDataAccess billetDataAccess = null;
        private readonly FinancialAccountBusiness financialAccountBusiness = null;
        private readonly PaymentTypeBusiness paymentTypeBusiness = null;
        private readonly CompanyBusiness companyBusiness = null;
        private readonly FinancialEventBusiness financialEventBusiness = null;
        private readonly PartnerTransactionBusiness partnerTransactionBusiness = null;
        private readonly InstallSummaryInfoBusiness installSummaryInfoBusiness = null;
        private readonly BankBusiness bankBusiness = null;
        private readonly PersonAttributeDataAccess personAttributeDataAccess = null;
        private readonly BankStatementDataAccess bankStatementDataAccess = null;
        private readonly OfxDataAccess ofxDataAccess = null;
        private readonly PartnerTransactionDataAccess partnerTransactionDataAccess = null;
        private readonly CompanyConfigurationDataAccess companyConfigurationDataAccess = null;
        private readonly BilletMediator billetMediator = null;

        /// <summary>
        /// The same HttpClient instance is handed to the API client, so both use one client and
        /// share its handler and default settings.
        /// </summary>
        private readonly HttpClient httpClient = null;

        /// <summary>
        /// As const fields these are compile-time values shared by every instance and cannot change
        /// at run time.
        /// </summary>
        const PartnersEnum partnerEnum = PartnersEnum.LetsBank;
        const string bankingPrefix = "letsbank-";
        const string bankingPaymentTypeAlias = "FENNOVIO-PIX";

        /// <summary>
        /// Unlike the other dependencies, the logger is a public settable property, so callers may
        /// swap it after construction; the API client keeps the logger passed to the constructor,
        /// not any later one.
        /// </summary>
        public ILoggerFennovio loggerFennovio { get; set; }

        public LetsBankBusiness(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, AwsFennovio awsFennovio, PdfFennovio pdfFennovio, CacheFennovio cacheFennovio,
            PartnersBusiness partnersBusiness, BilletDataAccess billetDataAccess, FinancialAccountBusiness financialAccountBusiness, PaymentTypeBusiness paymentTypeBusiness,
            CompanyBusiness companyBusiness, FinancialEventBusiness financialEventBusiness, PartnerTransactionBusiness partnerTransactionBusiness,
            InstallSummaryInfoBusiness installSummaryInfoBusiness, BankBusiness bankBusiness, PersonAttributeDataAccess personAttributeDataAccess,
            BankStatementDataAccess bankStatementDataAccess, OfxDataAccess ofxDataAccess, PartnerTransactionDataAccess partnerTransactionDataAccess,
            CompanyConfigurationDataAccess companyConfigurationDataAccess, BilletMediator billetMediator, HttpClient httpClient)
        {
            this.httpClient = httpClient;

            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.awsFennovio = awsFennovio;
            this.pdfFennovio = pdfFennovio;
            this.cacheFennovio = cacheFennovio;
            this.partnersBusiness = partnersBusiness;
            this.billetDataAccess = billetDataAccess;
            this.financialAccountBusiness = financialAccountBusiness;
            this.paymentTypeBusiness = paymentTypeBusiness;
            this.companyBusiness = companyBusiness;
            this.financialEventBusiness = financialEventBusiness;
            this.partnerTransactionBusiness = partnerTransactionBusiness;
            this.installSummaryInfoBusiness = installSummaryInfoBusiness;
            this.bankBusiness = bankBusiness;
            this.personAttributeDataAccess = personAttributeDataAccess;
            this.bankStatementDataAccess = bankStatementDataAccess;
            this.ofxDataAccess = ofxDataAccess;
            this.partnerTransactionDataAccess = partnerTransactionDataAccess;
            this.companyConfigurationDataAccess = companyConfigurationDataAccess;
            this.billetMediator = billetMediator;

            // This uses the constructor parameters rather than the fields, so its position after
            // the assignments is not required for correctness.
            this.apiClient = new LetsBankApiClient(loggerFennovio, configurationFennovio, httpClient);
        }
    }
}
