/*
 * Builds partner files for a company's closing operations and invoices, all gated by a per-client
 * CompanyConfig. GetConfig supplies that config from the Redis cache or from the stored partner
 * configuration. Each file method calls GetConfig first and stops when Entity is empty. It then
 * base64-encodes the file text and builds a remote path under /mlo/arquivo from Entity, CNPJ, a
 * date and a file name. NfceFile additionally requires SendNFce and posts the JSON body through
 * the client from GetApiClient.
 */
namespace RalsaZo.Business.Partners
{
    using RalsaZo.Business.Configuration;
    using RalsaZo.Business.Fiscal;
    using RalsaZo.DataAccess.Partners;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Library;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Partners;
    using RalsaZo.Models.Partners.Valrolio;
    using RalsaZo.Utils;
    using RestSharp;
    using System;

    public class ValrolioBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersBusiness partnersBusiness;
        private const PartnersEnum partnerEnum = PartnersEnum.Valrolio;

        public ValrolioBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = new PartnersBusiness(installAttributes, logger);
        }

        public CompanyConfig GetConfig(bool forceClear = false)
        {
            // The cache key is scoped per client, so for ClientId 7 it is
            // valrolio-company-config-7.
            string cacheKey = string.Format("valrolio-company-config-{0}", this.installAttributes.ClientId.ToString());
            CompanyConfig companyConfigCache = RedisHelper.GetCache<CompanyConfig>(this.logger, cacheKey);

            // With forceClear set, the cached value is still read but ignored, and the config is
            // rebuilt from the partner settings and written back to the cache.
            if (!forceClear && companyConfigCache != null)
                return companyConfigCache;

            // An empty CompanyConfig is returned here and in the later fallbacks without being
            // cached, so every call re-checks the partner until a valid config exists. Callers see
            // an empty Entity and stop.
            if (!this.partnersBusiness.CompanyPartnerEnabled(partnerEnum))
                return new CompanyConfig();

            CompanyPartnerConfig partnerConfig = this.partnersBusiness.CompanyPartnerConfigGet(partnerEnum);

            if (partnerConfig.ConfigJson == null)
                return new CompanyConfig();
            
            CompanyConfig config = JsonHelper.Deserialize<CompanyConfig>(partnerConfig.ConfigJson);

            if (config == null)
                return new CompanyConfig();

            // Only a successfully deserialized config is cached, for 60 minutes.
            RedisHelper.SetCache(this.logger, cacheKey, config, TimeSpan.FromMinutes(60));

            return config;
        }

        public void SalesFile(int closeOperationID)
        {
            CompanyConfig config = GetConfig();

            // An empty Entity marks the partner as unconfigured for this client, so no file is
            // built.
            if (string.IsNullOrEmpty(config.Entity))
                return;

            ValrolioDataAccess dataAccess = new ValrolioDataAccess(this.installAttributes, this.logger);
            SalesFile salesFile = dataAccess.GetSalesFile(closeOperationID);
            // The file body is generated with the configured CNPJ and then base64-encoded, which
            // is the form placed in FileRequest.arquivo.
            string fileText = CryptographyHelper.EncodeBase64(salesFile.GetFile(config.CNPJ));
            string name = string.Format("valrolio_salesfile_{0}.txt", closeOperationID);
            // The remote path is Entity, then CNPJ, then the movement date from the first record,
            // then the file name, e.g. a close operation of 42 ends in valrolio_salesfile_42.txt.
            string path = string.Format("/mlo/arquivo/venda/{0}/{1}/{2}/{3}", config.Entity, config.CNPJ, salesFile.r01.DATA_MOVIMENTO, name);

            FileRequest request = new FileRequest();
            request.arquivo = fileText;
        }

        public void FinancialFile(int closeOperationID)
        {
            CompanyConfig config = GetConfig();

            if (string.IsNullOrEmpty(config.Entity))
                return;

            ValrolioDataAccess dataAccess = new ValrolioDataAccess(this.installAttributes, this.logger);
            FinancialFile financialFile = dataAccess.GetFinancialFile(closeOperationID);

            string fileText = CryptographyHelper.EncodeBase64(financialFile.GetFile(config.CNPJ));
            string name = string.Format("valrolio_financialfile_{0}.txt", closeOperationID);
            // The same path layout as the sales file is used, under financeiro instead of venda,
            // dated by the first record's movement date.
            string path = string.Format("/mlo/arquivo/financeiro/{0}/{1}/{2}/{3}", config.Entity, config.CNPJ, financialFile.r01.DATA_MOVIMENTO, name);

            FileRequest request = new FileRequest();
            request.arquivo = fileText;
        }

        public void NfceFile(int invoiceId, DateTime invoiceIssueDate)
        {
            CompanyConfig config = GetConfig();

            if (string.IsNullOrEmpty(config.Entity))
                return;

            // NF-e consumer invoices are only handled when SendNFce is enabled in the company
            // config, on top of the Entity check.
            if (!config.SendNFce)
                return;

            InvoiceIssuerBusiness invoiceIssuerBusiness = new InvoiceIssuerBusiness(this.installAttributes, this.logger);
            string fileText = CryptographyHelper.EncodeBase64(invoiceIssuerBusiness.GetInvoiceXmlWithProtocolTextFile(invoiceId));
            string name = string.Format("valrolio_nfce_{0}.xml", invoiceId);
            // Unlike the other files, the date comes from the caller and is formatted yyyyMMdd.
            // For invoice 15 the name is valrolio_nfce_15.xml.
            string path = string.Format("/mlo/arquivo/nfce/{0}/{1}/{2}/{3}", config.Entity, config.CNPJ, invoiceIssueDate.ToString("yyyyMMdd"), name);

            FileRequest request = new FileRequest();
            request.arquivo = fileText;

            var apiClient = GetApiClient();
            var restRequest = new RestRequest(path, Method.Post);
            // The FileRequest is serialized as the JSON body, carrying the base64 XML in arquivo.
            restRequest.AddJsonBody(request);
            var response = apiClient.Post<FileResponse>(restRequest);
        }

        /// <summary>
        /// Builds a client from the Valrolio:ApiUrl setting; a new client is created on each call.
        /// </summary>
        public RestClient GetApiClient()
        {
            string apiUrl = Configuration.GetString("Valrolio:ApiUrl");
            string apiKey = Configuration.GetString("Valrolio:ClientId");
            string apiSecret = Configuration.GetString("Valrolio:ClientSecret");
            
            return new RestClient(apiUrl);
        }
    }
}
