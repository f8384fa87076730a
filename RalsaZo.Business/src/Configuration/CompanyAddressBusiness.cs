/*
 * Manages the company's addresses and keeps one of them in step with marketplace data. Reads,
 * paging and deletes go straight to a new CompanyAddressDataAccess built from the install
 * attributes and logger. Save inserts or updates the record. When InFatAddress is 1, it copies the
 * sanitized address into the marketplace configuration and into the billing address of the client
 * record from RalsaZoMarketplaceDataAccess, writing each target only if one of eight fields
 * differs. It then forces a reload of the cached company configuration, drops the per-client
 * address list cache and returns the record read back from storage.
 */
using RalsaZo.DataAccess.Person;
using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;
using RalsaZo.Models.Configuration;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.Utils;
using RalsaZo.Library;
using RalsaZo.DataAccess.Marketplace;
using RalsaZo.DataAccess;
using CompanyConfiguration = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyConfiguration;
using CompanyAddress = RalsaZo.InvoiceIssuer.Models.Fiscal.CompanyAddress;

namespace RalsaZo.Business.Configuration
{
    public class CompanyAddressBusiness
    {
        /// <summary>
        /// Install context passed to every data-access object created here; its ClientId also keys
        /// the address list cache.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly RalsaZo.Erp.Interfaces.Logging.ILogger logger;
        /// <summary>
        /// Cache key format filled with installAttributes.ClientId, so client 42 gives
        /// PersonCompanyAddressList_42; Save deletes this key after each write.
        /// </summary>
        private const string CACHE_COMPANY_ADDRESS_LIST = "PersonCompanyAddressList_{0}";

        /// <summary>
        /// construtor
        /// </summary>
        public CompanyAddressBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Coleção de todos os endereços da empresa ativos
        /// </summary>
        public List<CompanyAddress> List()
        {
            // Delegates to the data layer on each call; this method does not read the address list
            // cache.
            return new CompanyAddressDataAccess(installAttributes, this.logger).List();
        }

        /// <summary>
        /// lista de endereço da empresa página a página
        /// </summary>
        public PagedList<CompanyAddress> GetPagedList(int page = 1, int pageSize = 20)
        {
            // Page 1 and size 20 are the defaults; no check is made here, so zero or negative
            // values reach the data layer as given.
            return new CompanyAddressDataAccess(installAttributes, this.logger).GetPagedList(page, pageSize);
        }

        /// <summary>
        /// Cria ou atualiza o endereço da empresa, faz update no banco de dados
        /// </summary>
        public CompanyAddress Save(CompanyAddress companyAddress)
        {
           
            // An AddressID of 0 marks a new record; any other value, negative ones included, is
            // treated as an existing address to update.
            if (companyAddress.AddressID == 0)
                new CompanyAddressDataAccess(installAttributes, this.logger).Insert(companyAddress);
            else
                new CompanyAddressDataAccess(installAttributes, this.logger).Update(companyAddress);

            // Only an address with InFatAddress equal to 1 is copied to the marketplace records;
            // any other value skips the sync.
            if (companyAddress.InFatAddress == 1)
                this.SaveMarketplaceConfiguration(companyAddress);

            // Passing true skips the cache read, so the company configuration is rebuilt from the
            // database and written back to its cache; the returned value is discarded, so the call
            // only refreshes that cache.
            new CompanyConfigurationBusiness(installAttributes, logger).Get(installAttributes.SourceId, true);
            var cacheName = string.Format(CACHE_COMPANY_ADDRESS_LIST, installAttributes.ClientId);
            RedisHelper.DeleteCache(this.logger, cacheName);
            // Returns the address as stored, looked up by AddressID, rather than the object passed
            // in, which SaveMarketplaceConfiguration may have trimmed in memory.
            return Get(companyAddress.AddressID);
        }

        /// <summary>
        /// consulta o endereço da empresa para exibição na tela
        /// </summary>
        public CompanyAddress Get(int? addressID = null, bool? billingAddress = null, bool? ecommerceAddress = null, bool? deliveryAddress = null)
        {
            // Every filter is optional and null values are passed on unchanged; MarketplaceSave
            // calls this with billingAddress true to fetch the billing address.
            return new CompanyAddressDataAccess(installAttributes, this.logger).Get(addressID, billingAddress, ecommerceAddress, deliveryAddress);
        }

        /// <summary>
        /// Deleta o endereço da empresa
        /// </summary>
        public void Delete(int addressID)
        {
            // Removes the record only; unlike Save, it neither clears the address list cache nor
            // touches marketplace data.
            new CompanyAddressDataAccess(installAttributes, this.logger).Delete(addressID);
        }

        /// <summary>
        /// Syncs two targets independently: the marketplace configuration and the client billing
        /// address. A missing marketplace configuration does not stop the client sync below.
        /// </summary>
        private void SaveMarketplaceConfiguration(CompanyAddress companyAddress)
        {
            var marketplaceConfiguration = new MarketplaceConfigurationDataAccess(this.installAttributes, this.logger).Get();

            if (companyAddress != null && marketplaceConfiguration != null)
            {
                // Normalizes the stored configuration first, so values saved untrimmed or over
                // length can compare equal to the sanitized address instead of forcing an update.
                this.SanitazeMarketplaceConfiguration(marketplaceConfiguration);

                // Mutates the caller's object, so the trimmed and limited values also feed the
                // client comparison below and stay on the object Save was given.
                this.SanitazeCompanyAddress(companyAddress);

                // A single differing field triggers a full copy; for example, a changed complement
                // alone still rewrites all eight address fields. string.Equals is case-sensitive,
                // so a change in letter case counts as a difference.
                if (!companyAddress.ZipCode.Equals(marketplaceConfiguration.AddressZipcode)
                    || !companyAddress.StreetName.Equals(marketplaceConfiguration.AddressStreet)
                    || !companyAddress.StreetNumber.Equals(marketplaceConfiguration.AddressNumber)
                    || !companyAddress.AddressComplement.Equals(marketplaceConfiguration.AddressComplement)
                    || !companyAddress.Quarter.Equals(marketplaceConfiguration.AddressQuarter)
                    || !companyAddress.City.Equals(marketplaceConfiguration.AddressCity)
                    || !companyAddress.StateUF.Equals(marketplaceConfiguration.AddressState)
                    || !companyAddress.Country.Equals(marketplaceConfiguration.AddressCountry))
                {
                    // Overwrites the eight address fields; the object then passed to Update also
                    // carries the other fields as sanitized above.
                    this.ApplyMarketplaceConfiguration(ref marketplaceConfiguration, companyAddress);

                    new MarketplaceConfigurationDataAccess(this.installAttributes, this.logger).Update(marketplaceConfiguration);
                }
            }

            // The client record is looked up by the install's ClientId, not by the address.
            var client = new RalsaZoMarketplaceDataAccess(this.installAttributes, this.logger).Get(this.installAttributes.ClientId);

            if (client != null && companyAddress != null)
            {

                // Compared against the already sanitized address, with GetBillingAddress called
                // again for each field.
                if (!companyAddress.ZipCode.Equals(client.GetBillingAddress().Zipcode)
                    || !companyAddress.StreetName.Equals(client.GetBillingAddress().Street)
                    || !companyAddress.StreetNumber.Equals(client.GetBillingAddress().Number)
                    || !companyAddress.AddressComplement.Equals(client.GetBillingAddress().Complement)
                    || !companyAddress.Quarter.Equals(client.GetBillingAddress().Quarter)
                    || !companyAddress.City.Equals(client.GetBillingAddress().City)
                    || !companyAddress.StateUF.Equals(client.GetBillingAddress().State)
                    || !companyAddress.Country.Equals(client.GetBillingAddress().Country))
                {
                    // Only billing address fields are changed on the client before it is written
                    // back.
                    this.ApplyClientMarketplace(ref client, companyAddress);
                    new RalsaZoMarketplaceDataAccess(this.installAttributes, this.logger).Update(client);
                }
            }
        }

        /// <summary>
        /// Copies the eight fields one to one, for example StateUF to AddressState and StreetName
        /// to AddressStreet.
        /// </summary>
        private void ApplyMarketplaceConfiguration(ref Models.Marketplace.MarketplaceConfiguration marketplaceConfiguration, CompanyAddress companyAddress)
        {
            marketplaceConfiguration.AddressZipcode = companyAddress.ZipCode;
            marketplaceConfiguration.AddressStreet = companyAddress.StreetName;
            marketplaceConfiguration.AddressNumber = companyAddress.StreetNumber;
            marketplaceConfiguration.AddressComplement = companyAddress.AddressComplement;
            marketplaceConfiguration.AddressQuarter = companyAddress.Quarter;
            marketplaceConfiguration.AddressCity = companyAddress.City;
            marketplaceConfiguration.AddressState = companyAddress.StateUF;
            marketplaceConfiguration.AddressCountry = companyAddress.Country;
        }

        /// <summary>
        /// Writes the same eight fields as the marketplace copy, each through a GetBillingAddress
        /// call.
        /// </summary>
        private void ApplyClientMarketplace(ref Models.RalsaZoMarketplace.Client client, CompanyAddress companyAddress)
        {
            client.GetBillingAddress().City = companyAddress.City;
            client.GetBillingAddress().Complement = companyAddress.AddressComplement;
            client.GetBillingAddress().Country = companyAddress.Country;
            client.GetBillingAddress().Number = companyAddress.StreetNumber;
            client.GetBillingAddress().Quarter = companyAddress.Quarter;
            client.GetBillingAddress().State = companyAddress.StateUF;
            client.GetBillingAddress().Street = companyAddress.StreetName;
            client.GetBillingAddress().Zipcode = companyAddress.ZipCode;
        }


        /// <summary>
        /// Trims text fields and passes them through Text.MaxLength with per-field limits, such as
        /// 250 for OfficialName, 2 for AddressState and 8 for AddressZipcode; null fields stay
        /// null. Here the zipcode is only trimmed and limited, while Cnpj goes through
        /// GetNumericCharacters with no trim or limit.
        /// </summary>
        private void SanitazeMarketplaceConfiguration(Models.Marketplace.MarketplaceConfiguration marketplaceConfiguration)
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
                marketplaceConfiguration.AddressZipcode = Text.MaxLength(marketplaceConfiguration.AddressZipcode.Trim(), 8);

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
        /// Uses the same limits as the matching marketplace fields, so both sides of the comparison
        /// are shaped alike.
        /// </summary>
        private void SanitazeCompanyAddress(CompanyAddress companyAddress)
        {
            if (companyAddress.StreetName != null)
                companyAddress.StreetName = Text.MaxLength(companyAddress.StreetName.Trim(), 200);

            if (companyAddress.StreetNumber != null)
                companyAddress.StreetNumber = Text.MaxLength(companyAddress.StreetNumber.Trim(), 50);

            if (companyAddress.AddressComplement != null)
                companyAddress.AddressComplement = Text.MaxLength(companyAddress.AddressComplement.Trim(), 200);

            if (companyAddress.ZipCode != null)
                companyAddress.ZipCode = Text.MaxLength(Text.GetNumericCharacters(companyAddress.ZipCode.Trim()), 8);
            
            if (companyAddress.City != null)
                companyAddress.City = Text.MaxLength(companyAddress.City.Trim(), 100);

            if (companyAddress.StateUF != null)
                companyAddress.StateUF = Text.MaxLength(companyAddress.StateUF.Trim(), 2);

            if (companyAddress.Country != null)
                companyAddress.Country = Text.MaxLength(companyAddress.Country.Trim(), 50);

            if (companyAddress.Quarter != null)
                companyAddress.Quarter = Text.MaxLength(companyAddress.Quarter.Trim(), 200);
        }
    }
}
