/*
 * Reads and writes company data for the current install by calling stored procedures through
 * Database, always passing the install's ClientId except in the CNPJ lookup. The address list is
 * cached in Redis under a per-install key for 120 minutes. SaveAddress writes an address and then
 * rebuilds that cache entry by calling ListAddress with forceClearCache set, so later reads see
 * the saved row. GetFull layers the cached address list and a chosen billing address over the
 * basic company record. The class also answers canary-test targeting per feature, CNAE lookups by
 * CNPJ and the install's average revenue.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Models.Person;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.DataAccess.Person
{
    public class CompanyDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        /// <summary>
        /// Format template for the address-list cache key; {0} takes the ClientId, so ClientId 42
        /// yields "PersonCompanyAddressList_42" and installs never share an entry.
        /// </summary>
        private const string CACHE_COMPANY_ADDRESS_LIST = "PersonCompanyAddressList_{0}";

        public CompanyDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the scalar from PersonCompanySaveAddress. The address list cache is refreshed
        /// from the database after the save.
        /// </summary>
        public int SaveAddress(CompanyAddress companyAddress)
        {
            var paramOut = new DynamicParameters();
            paramOut.Add("installID", installAttributes.ClientId);
            paramOut.Add("CompanyAddressID", companyAddress.CompanyAddressID);
            paramOut.Add("Address", companyAddress.Address);
            paramOut.Add("Number", companyAddress.Number);
            paramOut.Add("Complement", companyAddress.Complement);
            paramOut.Add("District", companyAddress.District);
            paramOut.Add("City", companyAddress.City);
            paramOut.Add("State", companyAddress.State);
            paramOut.Add("Country", companyAddress.Country);
            paramOut.Add("Zipcode", companyAddress.Zipcode);
            paramOut.Add("CityIbgeCode", companyAddress.CityIbgeCode);
            paramOut.Add("StateIbgeCode", companyAddress.StateIbgeCode);
            // The procedure's scalar is kept and returned unchanged once the cache refresh below
            // has run.
            var result = Database.ExecuteScalar("PersonCompanySaveAddress", paramOut, logger);
            // Runs only after the save so the rebuilt cache holds the new row; the returned list
            // is discarded because only the cache side effect matters here.
            this.ListAddress(true);
            return result;
        }

        public List<CompanyAddress> ListAddress(bool forceClearCache = false)
        {
            var cacheKey = string.Format(CACHE_COMPANY_ADDRESS_LIST, this.installAttributes.ClientId);
            List<CompanyAddress> list = null;

            // With forceClearCache the cache read is skipped, list stays null, and the database
            // query below replaces the cached entry.
            if (!forceClearCache)
            {
                list = RedisHelper.GetCache<List<CompanyAddress>>(this.logger, cacheKey);
            }

            // Reached on a cache miss or a forced refresh; the fresh result is written back with a
            // 120-minute lifetime.
            if (list == null)
            {
                var param = new DynamicParameters();
                param.Add("installID", installAttributes.ClientId);

                list = Database.Query<CompanyAddress>("PersonCompanyAddressList", param, logger);

                RedisHelper.SetCache(this.logger, cacheKey, list, TimeSpan.FromMinutes(120));
            }

            return list;
        }

        public CompanyAddress GetAddress(int companyAddressID)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("CompanyAddressID", companyAddressID);

            return Database.QuerySingleOrDefault<CompanyAddress>("PersonCompanyAddressGet", param, logger);
        }

        public Company Get()
        {
            var param = new DynamicParameters();
            param.Add("installId", installAttributes.ClientId);
            return Database.QuerySingleOrDefault<Company>("CompanyGet", param, logger);
        }

        public Company GetFull()
        {
            var company = this.Get();

            if (company == null)
                return null;

            // Goes through the cache, so a GetFull soon after another caller's ListAddress can
            // return the cached list rather than a new query.
            company.Addresses = this.ListAddress();
            // Takes the first address flagged IsDefaultBillingAddress; if none is flagged,
            // BillingAddress is null.
            company.BillingAddress = company.Addresses.FirstOrDefault(x => x.IsDefaultBillingAddress);

            return company;
        }

        public bool IsCanaryTestTarget(UseFeature feature)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("featureID", (int)feature);
            // First reads only the first row's bool and throws InvalidOperationException when the
            // procedure returns no rows.
            return Database.Query<bool>("CanaryTestTargetGet", param, logger).First();
        }

        public List<CanaryTestTarget> ListCanaryTestTarget(UseFeature feature)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("featureID", (int)feature);
            // Same procedure as IsCanaryTestTarget, but each row is mapped to a CanaryTestTarget
            // and all rows are kept.
            return Database.Query<CanaryTestTarget>("CanaryTestTargetGet", param, logger).ToList();
        }

        public List<CnpjDataCNAE> GetCNAES(string cnpj)
        {
            var paramOut = new DynamicParameters();
            paramOut.Add("Cnpj", cnpj);
            // Runs against the JSON database and reads two result sets; the CnpjData set is
            // dropped and only the CNAE rows in Result2 are returned.
            var file = Database.QueryMultiple<CnpjData, CnpjDataCNAE>(DatabaseEnum.JSON, "CnpjDataGet", paramOut, logger);
            return file.Result2;
        }

        public double CompanyAverageRevenueGet()
        {
            var param = new DynamicParameters();
            param.Add("installId", installAttributes.ClientId);
            return Database.QuerySingleOrDefault<double>("AverageRevenue", param, logger);
        }
    }
}
