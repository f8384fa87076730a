/*
 * Loads, caches and saves the company configuration of the current install and pushes its identity
 * fields to the marketplace configuration. Get reads a per-client Redis entry. On a miss it
 * assembles the record from the database, the extra invoice issuer configurations, the MercadoPago
 * account check and the franchising main company, then caches it for 60 minutes. Save and
 * MarketplaceSave write through the data layer and then reload with the cache bypassed, so the
 * cached copy is replaced. MarketplaceSave also updates the billing address through
 * CompanyAddressBusiness, whose Save refreshes this configuration once more.
 */
using RalsaZo.Business.Configuration;
using RalsaZo.Business.Partners;
using RalsaZo.DataAccess;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Marketplace;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Marketplace;
using RalsaZo.Models.RalsaZoMarketplace;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Configuration
{
    /// <summary>
    /// Configuração da empresa
    /// </summary>
    public class CompanyConfigurationBusiness
    {
        /// <summary>
        /// Filled with ClientId only; sourceID is not part of the key, so all sources of one client
        /// share the entry.
        /// </summary>
        private const string CACHE_COMPANY_CONFIGURATION_GET = "CompanyconfigurationGet_{0}";
        /// <summary>
        /// Fixed key with no client id, so one cached blacklist entry is shared across installs.
        /// </summary>
        private const string CACHE_EMAIL_FOWARD_BLACKLIST = "EmailFowardBlackList";

        private readonly InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;

        /// <summary>
        /// construtor
        /// </summary>
        public CompanyConfigurationBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Pesquisa no repositorio a configuração da empresa atual
        /// </summary>
        public CompanyConfiguration Get(int sourceID = 1, bool forceClearCache = false)
        {
            var cacheName = string.Format(CACHE_COMPANY_CONFIGURATION_GET, this.installAttributes.ClientId);
            CompanyConfiguration companyConfiguration = null;
            // With forceClearCache true, the read is skipped, but the freshly built value still
            // overwrites the entry below.
            if (!forceClearCache)
                companyConfiguration = RedisHelper.GetCache<CompanyConfiguration>(logger, cacheName);
           
            if(companyConfiguration == null)
            {
                companyConfiguration = new CompanyConfigurationDataAccess(installAttributes, this.logger).Get();

                // The list is comma separated install IDs; blank entries are skipped and any
                // other entry that is not an integer makes int.Parse throw.
                if (companyConfiguration.MultipleInvoiceIssuerInstallIDList != null)
                {
                    // For "12, , 34" the array is "12", " " and " 34"; the blank entry is skipped,
                    // and int.Parse accepts the space in " 34", giving the current install plus
                    // installs 12 and 34.
                    var MultipleInvoiceIssuerInstallIDStringArray = companyConfiguration.MultipleInvoiceIssuerInstallIDList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (MultipleInvoiceIssuerInstallIDStringArray.Length > 0)
                    {
                       
                        // The list is created only when at least one entry survives the split;
                        // otherwise MultipleInvoiceIssuerList keeps what the data layer returned.
                        companyConfiguration.MultipleInvoiceIssuerList = new List<CompanyConfiguration>();
                        // The first element is a separately loaded copy of the current install's
                        // configuration, so the list does not contain the object that holds it.
                        companyConfiguration.MultipleInvoiceIssuerList.Add(new CompanyConfigurationDataAccess(installAttributes, this.logger).Get());

                        foreach (var installIDString in MultipleInvoiceIssuerInstallIDStringArray)
                        {
                            if (string.IsNullOrWhiteSpace(installIDString))
                                continue;
                            // Each listed id gets its own InstallAttributes from CreateFake, so
                            // the data access is built for that id instead of the current install.
                            InstallAttributes installForMultipleInvoiceIssuer = Models.Common.InstallAttributes.CreateFake(int.Parse(installIDString), "");
                            companyConfiguration.MultipleInvoiceIssuerList.Add(new CompanyConfigurationDataAccess(installForMultipleInvoiceIssuer, this.logger).Get());
                        }
                    }
                }

                // A true flag from the database is kept only if GetAccount returns an account.
                if (companyConfiguration.PartnerMercadoPago)
                {
                    var partnerBusiness = new RalsaZo.Business.Partners.MercadoPagoBusiness(this.installAttributes, this.logger);
                    var mercadoPagoAccount = partnerBusiness.GetAccount();

                    companyConfiguration.PartnerMercadoPago = (mercadoPagoAccount != null);
                    // PaymentTypeID comes from the account when one exists; otherwise it is reset
                    // to 0.
                    companyConfiguration.MercadoPagoPaymentTypeID = companyConfiguration.PartnerMercadoPago ? mercadoPagoAccount.PaymentTypeID : 0;
                }

                // The franchising lookup runs only when a FRANCHISING connection string is
                // configured; otherwise FranchisingMainCompanyID keeps the value from the data
                // layer.
                if (Utils.Database.GetConnectionString(RalsaZo.Models.Common.DatabaseEnum.FRANCHISING, this.logger) != null)
                {
                    companyConfiguration.FranchisingMainCompanyID = new RalsaZoFranchisingDataAccess(this.installAttributes, this.logger).GetFranchisingMainCompanyID();
                }

                // Everything assembled above, the issuer list included, is cached together for 60
                // minutes.
                RedisHelper.SetCache<CompanyConfiguration>(logger, cacheName, companyConfiguration, TimeSpan.FromMinutes(60));
            }

            // The billet configuration is only loaded for the Galrator source, after the cache
            // lookup, since the cache key does not include sourceID.
            if (sourceID == (int)SourceEnum.GALRATORPARTNER)
            {
                // GetBilletConfig is called with true on each such call, whether or not the cache
                // was hit.
                companyConfiguration.GalratorBilletConfig = new GalratorBusiness(this.installAttributes, logger).GetBilletConfig(true);
            }
           
            return companyConfiguration;
        }

        /// <summary>
        /// Atualiza na base de dados a configuração da empresa atual
        /// </summary>
        public CompanyConfiguration Save(CompanyConfiguration companyConfiguration)
        {
            // Writes first; the cache is cleared only after the update and the WhatsApp step
            // succeed, so an exception leaves the old cached value in place.
            new CompanyConfigurationDataAccess(this.installAttributes, this.logger).Update(companyConfiguration);
           
            if (!string.IsNullOrEmpty(companyConfiguration.Whatsapp))
            {
                // Only a non-empty Whatsapp value creates a WhatsApp config; null or empty skips
                // this step.
                new WhatsappBusiness(installAttributes, logger).CreateConfigWhatsapp(companyConfiguration.Whatsapp);
            }
            ClearCacheCompany();
            // Reloads with the cache bypassed, using the SourceID of the object passed in, so a
            // Galrator source also gets its billet config.
            return this.Get(companyConfiguration.SourceID, true);
        }

        /// <summary>
        /// Removes only the per-client configuration entry, not the email blacklist.
        /// </summary>
        private void ClearCacheCompany()
        {
            var cacheName = string.Format(CACHE_COMPANY_CONFIGURATION_GET, this.installAttributes.ClientId);
            RedisHelper.DeleteCache(this.logger, cacheName);
        }

        /// <summary>
        /// Salva a configuração da empresa selecionada no pdv do marketplace
        /// </summary>
        public CompanyConfiguration MarketplaceSave(CompanyConfiguration companyConfiguration, CompanyAddress address)
        {
            // Starts from the current configuration, cache allowed, so only the three identity
            // fields from the argument replace stored values.
            var currentCompanyConfiguration = this.Get();

            if (currentCompanyConfiguration != null && companyConfiguration != null)
            {
                currentCompanyConfiguration.OfficialName = companyConfiguration.OfficialName;
                currentCompanyConfiguration.Cnpj = companyConfiguration.Cnpj;
                currentCompanyConfiguration.Ie = companyConfiguration.Ie;

                // The result of Save is not used; currentCompanyConfiguration still holds the
                // edited values and is what this method returns.
                this.Save(currentCompanyConfiguration);
            }

            // Fetches the billing address with billingAddress true; the ecommerce and delivery
            // filters stay null.
            var currentCompanyAddress = new CompanyAddressBusiness(installAttributes, logger).Get(null, true, null);

            if (currentCompanyAddress != null && address != null)
            {
                // Seven fields are copied; Country keeps its stored value.
                currentCompanyAddress.StreetName = address.StreetName;
                currentCompanyAddress.StreetNumber = address.StreetNumber;
                currentCompanyAddress.Quarter = address.Quarter;
                currentCompanyAddress.AddressComplement = address.AddressComplement;
                currentCompanyAddress.ZipCode = address.ZipCode;
                currentCompanyAddress.City = address.City;
                currentCompanyAddress.StateUF = address.StateUF;

                // CompanyAddressBusiness.Save also syncs marketplace data when InFatAddress is 1,
                // and it forces another reload of this configuration's cache.
                new CompanyAddressBusiness(installAttributes, logger).Save(currentCompanyAddress);
            }

            // When companyConfiguration is null, nothing is saved and the current configuration is
            // returned as loaded.
            return currentCompanyConfiguration;
        }

        /// <summary>
        /// Cached for one day under a single key; forceClearCache skips the read and rewrites the
        /// entry from the database.
        /// </summary>
        public List<string> GetEmailFowardBlackList(bool forceClearCache = false)
        {
            var cacheName = CACHE_EMAIL_FOWARD_BLACKLIST;
            List<string> emailFowardBlackList = null;
            if (!forceClearCache)
                emailFowardBlackList = RedisHelper.GetCache<List<string>>(this.logger, cacheName);

            if (emailFowardBlackList == null)
            {
                emailFowardBlackList = new CompanyConfigurationDataAccess(installAttributes, this.logger).GetEmailFowardBlackList();
                RedisHelper.SetCache<List<string>>(logger, cacheName, emailFowardBlackList, TimeSpan.FromDays(1));
            }
            return emailFowardBlackList;
        }

        /// <summary>
        /// Salva a configuração da empresa selecionada na configuração do marketplace
        /// </summary>
        public void SaveMarketplaceConfiguration(CompanyConfiguration companyConfiguration)
        {
            var marketplaceConfiguration = new MarketplaceConfigurationDataAccess(this.installAttributes, this.logger).Get();

            // Nothing is written unless both configurations exist and the install summary shows
            // marketplace integration as both active and visible.
            if (marketplaceConfiguration != null && companyConfiguration != null)
            {
                var install = new InstallSummaryInfoBusiness(installAttributes, logger).Get(false);

                if (install == null || !install.MarketplaceIntegrationActive || !install.MarketplaceIntegrationVisible)
                    return;

                // Both sides are sanitized before the comparison, so formatting alone does not
                // count as a change; the argument object is mutated in place.
                this.SanitazeMarketplaceConfiguration(marketplaceConfiguration);

                this.SanitazeCompanyConfiguration(companyConfiguration);

                if (marketplaceConfiguration != null && companyConfiguration != null)
                {
                    // Cnpj, OfficialName and Ie are compared with string.Equals, so null values
                    // on either side are allowed.
                    if (
                        !string.Equals(marketplaceConfiguration.Cnpj, companyConfiguration.Cnpj) ||
                        !string.Equals(marketplaceConfiguration.OfficialName, companyConfiguration.OfficialName) ||
                        !string.Equals(marketplaceConfiguration.Ie, companyConfiguration.Ie)
                        )
                    {
                        // Copies Cnpj, OfficialName and Ie; the object passed to Update also
                        // carries the marketplace fields as sanitized above.
                        this.ApplyMarketplaceConfiguration(ref marketplaceConfiguration, companyConfiguration);
                        new MarketplaceConfigurationDataAccess(this.installAttributes, this.logger).Update(marketplaceConfiguration);
                    }
                }
            }
        }

        /// <summary>
        /// Deixa os campos com formato adequado e size dentro do limite (harmonização safe net)
        /// </summary>
        private void SanitazeMarketplaceConfiguration(MarketplaceConfiguration marketplaceConfiguration)
        {
            if (marketplaceConfiguration.OfficialName != null)
                marketplaceConfiguration.OfficialName = Text.MaxLength(marketplaceConfiguration.OfficialName.Trim(), 250);

            if (marketplaceConfiguration.Cnpj != null)
                marketplaceConfiguration.Cnpj = Text.GetNumericCharacters(marketplaceConfiguration.Cnpj);

            if (marketplaceConfiguration.Ie != null)
                marketplaceConfiguration.Ie = Text.MaxLength(marketplaceConfiguration.Ie.Trim(), 20);

            if (marketplaceConfiguration.ContactEmail != null)
                marketplaceConfiguration.ContactEmail = Text.MaxLength(marketplaceConfiguration.ContactEmail.Trim().Replace(" ", ""), 250);

            if (marketplaceConfiguration.AddressStreet != null)
                marketplaceConfiguration.AddressStreet = Text.MaxLength(marketplaceConfiguration.AddressStreet.Trim(), 200);

            if (marketplaceConfiguration.AddressNumber != null)
                marketplaceConfiguration.AddressNumber = Text.MaxLength(marketplaceConfiguration.AddressNumber.Trim(), 50);

            if (marketplaceConfiguration.AddressComplement != null)
                marketplaceConfiguration.AddressComplement = Text.MaxLength(marketplaceConfiguration.AddressComplement.Trim(), 200);

            if (marketplaceConfiguration.AddressZipcode != null)
                marketplaceConfiguration.AddressZipcode = Text.MaxLength(Text.GetNumericCharacters(marketplaceConfiguration.AddressZipcode.Trim()), 8);

            if (marketplaceConfiguration.AddressCity != null)
                marketplaceConfiguration.AddressCity = Text.MaxLength(marketplaceConfiguration.AddressCity.Trim(), 100);

            if (marketplaceConfiguration.AddressState != null)
                marketplaceConfiguration.AddressState = Text.MaxLength(marketplaceConfiguration.AddressState.Trim(), 2);

            if (marketplaceConfiguration.AddressCountry != null)
                marketplaceConfiguration.AddressCountry = Text.MaxLength(marketplaceConfiguration.AddressCountry.Trim(), 50);

            if (marketplaceConfiguration.AddressQuarter != null)
                marketplaceConfiguration.AddressQuarter = Text.MaxLength(marketplaceConfiguration.AddressQuarter.Trim(), 200);

            if (marketplaceConfiguration.ContactPhone != null)
                marketplaceConfiguration.ContactPhone = Text.MaxLength(marketplaceConfiguration.ContactPhone.Trim(), 100);

            if (marketplaceConfiguration.NotificationEmail != null)
                marketplaceConfiguration.NotificationEmail = Text.MaxLength(marketplaceConfiguration.NotificationEmail.Trim(), 200);
        }

        /// <summary>
        /// Deixa os campos com formato adequado (harmonização safe net)
        /// </summary>
        private void SanitazeCompanyConfiguration(CompanyConfiguration company)
        {
            // Same rules as the marketplace side: 250 for OfficialName, 20 for Ie, and Cnpj
            // through GetNumericCharacters.
            if (company.OfficialName != null)
                company.OfficialName = Text.MaxLength(company.OfficialName.Trim(), 250);

            if (company.Cnpj != null)
                company.Cnpj = Text.GetNumericCharacters(company.Cnpj);

            if (company.Ie != null)
                company.Ie = Text.MaxLength(company.Ie.Trim(), 20);
        }

        /// <summary>
        /// aplica a configuração da empresa atual na configuração do marketplace para sincronização
        /// </summary>
        private void ApplyMarketplaceConfiguration(ref MarketplaceConfiguration marketplaceConfiguration, CompanyConfiguration company)
        {
            marketplaceConfiguration.Cnpj = company.Cnpj;
            marketplaceConfiguration.OfficialName = company.OfficialName;
            marketplaceConfiguration.Ie = company.Ie;
        }

        private void ApplyClientMarketplace(ref Client client, CompanyConfiguration company)
        {
            // The company's OfficialName becomes the client's Name; Cnpj and Ie are copied as they
            // are.
            client.Name = company.OfficialName;
            client.Cnpj = company.Cnpj;
            client.Ie = company.Ie;
        }

        /// <summary>
        /// Seleciona apenas o email da empesa para enviar faturas
        /// </summary>
        public string CompanyGetEmail()
        {
            // Read from the data layer on each call; no cache is used.
            return new CompanyConfigurationDataAccess(installAttributes, this.logger).CompanyGetEmail();
        }
    }
}
