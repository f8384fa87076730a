/*
 * Builds the Justa partner's business object from sixteen injected collaborators, covering
 * logging, configuration, cloud, cache, mail, company, billing and financial services. During
 * construction it reads the Justa user, password and webhook settings once and keeps them for the
 * object's lifetime. BilletBusiness is received as a Lazy wrapper and reached only through a
 * private property, so it is not created while this object is being built. Fixed constants hold
 * the name, prefix, payment-type alias, payment name and payment conditions used for the payment
 * link.
 */
using System;
using System.Net.Http;
using RalsaZo.Business.Financial;
using RalsaZo.Business.General;
using RalsaZo.Business.Person;
using RalsaZo.Common.Interfaces;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.Justa
{
    /// <summary>
    /// Class JustaBusiness.
    /// </summary>
    public class JustaBusiness
    {
        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly AwsFennovio awsFennovio;
        private readonly CacheFennovio cacheFennovio;
        private readonly SmtpFennovio smtpFennovio;

        private readonly string user;
        private readonly string password;
        private readonly string webhook;

        /// <summary>
        /// Unlike the other collaborators, this field is public, so outside code can read the
        /// PartnersBusiness instance held here.
        /// </summary>
        public readonly PartnersBusiness partnersBusiness;
        private readonly JustaMediator justaMediator;
        private readonly CnpjCpfServiceBusiness cnpjCpfServiceBusiness;
        private readonly CompanyBusiness companyBusiness;
        private readonly BilletMediator billetMediator;
        private readonly FinancialEventBusiness financialEventBusiness;
        private readonly FinancialAccountBusiness financialAccountBusiness;
        private readonly BankBusiness bankBusiness;
        private readonly PaymentTypeBusiness paymentTypeBusiness;
        /// <summary>
        /// Holding a Lazy wrapper means the BilletBusiness instance is created on first use rather
        /// than when JustaBusiness is constructed.
        /// </summary>
        private readonly Lazy<BilletBusiness> _lazyBilletBusiness;
        private readonly HttpClient httpClient;
        private const PartnersEnum partnerEnum = PartnersEnum.Justa;

        // paymentLink
        private const string paymentLinkName = "Justa";
        /// <summary>
        /// These constants describe the payment-link payment type. The alias, name and conditions
        /// strings are kept exactly as they stand.
        /// </summary>
        private const string paymentLinkPrefix = "justa";
        private const string paymentLinkPaymentTypeAlias = "MUPLNK-PG";
        private const string paymentLinkPaymentName = "LINK PAGAMENTO";
        private const string paymentLinkPaymentConditions = "LINK PGTO";

        /// <summary>
        /// Every read goes through the Lazy wrapper. The first access creates the BilletBusiness
        /// instance, and later accesses return that same instance.
        /// </summary>
        private BilletBusiness billetBusiness
        {
            get
            {
                return _lazyBilletBusiness.Value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cnpjCpfServiceBusiness"></param>
        public JustaBusiness(
            ILoggerFennovio loggerFennovio,
            IConfigurationFennovio configurationFennovio,
            AwsFennovio awsFennovio,
            CacheFennovio cacheFennovio,
            SmtpFennovio smtpFennovio,
            PartnersBusiness partnersBusiness,
            JustaMediator justaMediator,
            CnpjCpfServiceBusiness cnpjCpfServiceBusiness,
            CompanyBusiness companyBusiness,
            BilletMediator billetMediator,
            FinancialEventBusiness financialEventBusiness,
            FinancialAccountBusiness financialAccountBusiness,
            BankBusiness bankBusiness,
            PaymentTypeBusiness paymentTypeBusiness,
            Lazy<BilletBusiness> billetBusiness,
            HttpClient httpClient
        )
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.awsFennovio = awsFennovio;
            this.cacheFennovio = cacheFennovio;
            this.smtpFennovio = smtpFennovio;

            this.partnersBusiness = partnersBusiness;
            this.justaMediator = justaMediator;
            this.cnpjCpfServiceBusiness = cnpjCpfServiceBusiness;
            this.companyBusiness = companyBusiness;
            this.billetMediator = billetMediator;
            this.financialEventBusiness = financialEventBusiness;
            this.financialAccountBusiness = financialAccountBusiness;
            this.bankBusiness = bankBusiness;
            this.paymentTypeBusiness = paymentTypeBusiness;
            // Only the Lazy wrapper is stored here; reading its Value now would create
            // BilletBusiness during construction.
            this._lazyBilletBusiness = billetBusiness;
            this.httpClient = httpClient;

            // The three settings are read only once, here, into read-only fields, so a
            // configuration change after construction does not reach this instance. The lookup
            // uses the constructor parameter, which is the same object assigned to the field
            // above.
            user = configurationFennovio.GetString("Justa:User", null, true);
            password = configurationFennovio.GetString("Justa:Password", null, true);
            webhook = configurationFennovio.GetString("Justa:Webhook", null, true);
        }
    }
}
