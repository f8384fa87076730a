/*
 * Sets up the FourReal partner's business object by taking eleven collaborators from its caller
 * and keeping them in read-only fields. It also starts four empty lists, one each for product,
 * payment-method, client and sales-transaction ingestion requests. Unlike the collaborators, these
 * lists are ordinary mutable state that belongs to the instance. Two constants tie the object to
 * the FourReal entry of both the partners enum and the UpStore enum.
 */
using System.Collections.Generic;
using System.Net.Http;
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Security;
using RalsaZo.Business.UpStore;
using RalsaZo.Common.Interfaces;
using RalsaZo.DataAccess.Partners;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FourReal.Api;
using RalsaZo.Models.UpStore;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.FourReal
{
    /// <summary>
    /// Class FourRealBusiness.
    /// </summary>
    public class FourRealBusiness
    {
        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly CacheFennovio cacheFennovio;
        private readonly FourRealDataAccess fourRealDataAccess;
        private readonly PartnersBusiness partnersBusiness;
        private readonly UpStoreBusiness upStoreBusiness;
        private readonly InstallSummaryInfoBusiness installSummaryInfoBusiness;
        private readonly CompanyConfigurationBusiness companyConfigurationBusiness;
        private readonly CompanyAddressBusiness companyAddressBusiness;
        private readonly UserBusiness userBusiness;
        private readonly HttpClient httpClient;
        /// <summary>
        /// These four list fields are not read-only, so any member of the same instance can append
        /// to them or replace them. Each new instance gets its own fresh empty lists from the
        /// constructor, so entries are never shared between instances.
        /// </summary>
        private List<ProductsLoadIngestionRequest> ListProductsLoadIngestionRequest;
        private List<PaymentMethodsLoadIngestionRequest> ListPaymentMethodsLoadIngestionRequest;
        private List<ClientLoadIngestionRequest> ListClientLoadIngestionRequest;
        private List<SalesTransactionsLoadIngestionRequest> ListSalesTransactionsLoadIngestionRequest;

        /// <summary>
        /// Compile-time constants fix this class to FourReal in both enums. They cannot vary per
        /// instance or be set through configuration.
        /// </summary>
        private const PartnersEnum partnerEnum = PartnersEnum.FourReal;
        private const UpStoreEnum upStoreEnum = UpStoreEnum.FourReal;

        /// <summary>
        /// Constructor
        /// </summary>
        public FourRealBusiness(
            ILoggerFennovio loggerFennovio,
            IConfigurationFennovio configurationFennovio,
            CacheFennovio cacheFennovio,
            FourRealDataAccess fourRealDataAccess,
            PartnersBusiness partnersBusiness,
            UpStoreBusiness upStoreBusiness,
            InstallSummaryInfoBusiness installSummaryInfoBusiness,
            CompanyConfigurationBusiness companyConfigurationBusiness,
            CompanyAddressBusiness companyAddressBusiness,
            UserBusiness userBusiness,
            HttpClient httpClient)
        {
            // Collaborators are stored as passed in, with no null checks. A null argument stays in
            // its field and surfaces only when that field is used.
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.cacheFennovio = cacheFennovio;
            // The lists are created before the remaining fields are assigned. This order is
            // harmless because none of these assignments reads another field.
            ListProductsLoadIngestionRequest = new List<ProductsLoadIngestionRequest>();
            ListPaymentMethodsLoadIngestionRequest = new List<PaymentMethodsLoadIngestionRequest>();
            ListClientLoadIngestionRequest = new List<ClientLoadIngestionRequest>();
            ListSalesTransactionsLoadIngestionRequest = new List<SalesTransactionsLoadIngestionRequest>();
            this.partnersBusiness = partnersBusiness;
            this.fourRealDataAccess = fourRealDataAccess;
            this.upStoreBusiness = upStoreBusiness;
            this.installSummaryInfoBusiness = installSummaryInfoBusiness;
            this.companyConfigurationBusiness = companyConfigurationBusiness;
            this.companyAddressBusiness = companyAddressBusiness;
            this.userBusiness = userBusiness;
            this.httpClient = httpClient;
        }
    }
}
