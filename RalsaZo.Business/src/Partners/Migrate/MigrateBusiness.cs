/*
 * Loads, caches and saves the Migrate partner's client configuration, which is stored as JSON
 * through PartnersBusiness. Each constructor tries to read and deserialize the stored JSON
 * straight away. GetClientConfiguration returns the cached object, or retries the read while
 * nothing is cached. SaveClientConfiguration writes the object and replaces the cache, and
 * GetToken reads the access token from whatever GetClientConfiguration returns.
 */
using RalsaZo.DataAccess.Partners;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.Migrate;
using RalsaZo.Utils;

namespace RalsaZo.Business.Partners.Migrate
{
    /// <summary>
    /// Holds the partner settings for one instance; after they are first loaded only a save through
    /// this instance changes them.
    /// </summary>
    public class MigrateBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        private readonly PartnersBusiness partnersBusiness;
        private MigrateClientConfiguration migrateClientConfiguration;

        public MigrateBusiness(InstallAttributes installAttributes, ILogger logger, PartnersBusiness partnersBusiness)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            this.partnersBusiness = partnersBusiness;
            // A missing record or an empty ConfigJson leaves the cache null, so
            // GetClientConfiguration will query again later.
            var config = this.partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Migrate);
            var configJson = config?.ConfigJson ?? string.Empty;
            if (!string.IsNullOrEmpty(configJson))
            {
                migrateClientConfiguration = JsonHelper.Deserialize<MigrateClientConfiguration>(config.ConfigJson);
            }
        }

        public MigrateBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
            var migrateDataAccess = new PartnersDataAccess(installAttributes, logger);
            // Builds its own PartnersBusiness from the same install attributes and logger, then
            // loads the configuration as the other constructor does.
            partnersBusiness = new PartnersBusiness(installAttributes, logger);
            var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Migrate);
            var configJson = config?.ConfigJson ?? string.Empty;
            if (!string.IsNullOrEmpty(configJson))
            {
                migrateClientConfiguration = JsonHelper.Deserialize<MigrateClientConfiguration>(config.ConfigJson);
            }
        }

        public MigrateClientConfiguration GetClientConfiguration()
        {
            // While the cache is null, each call goes back to the stored configuration, so a
            // record saved elsewhere can still be picked up.
            if (migrateClientConfiguration != null)
            {
                return migrateClientConfiguration;
            }
            var config = partnersBusiness.CompanyPartnerConfigGet(PartnersEnum.Migrate);
            var configJson = config?.ConfigJson ?? string.Empty;
            if (!string.IsNullOrEmpty(configJson))
            {
                migrateClientConfiguration = JsonHelper.Deserialize<MigrateClientConfiguration>(config.ConfigJson);
            }
            // Null when there is still no stored JSON.
            return migrateClientConfiguration;
        }
        public MigrateClientConfiguration SaveClientConfiguration(MigrateClientConfiguration clientConfiguration)
        {
            // The saved configuration becomes the cached one, so GetClientConfiguration and GetToken
            // return it on this instance.
            partnersBusiness.CompanyPartnerConfigSave(PartnersEnum.Migrate, JsonHelper.Serialize(clientConfiguration, false, false, false), null, true);
            migrateClientConfiguration = clientConfiguration;
            return clientConfiguration;
        }
        public string GetToken()
        {
            var config = GetClientConfiguration();
            // Never returns null: a missing configuration and a missing token both give an empty
            // string.
            var configJson = config?.AccessToken ?? string.Empty;
            return configJson;
        }
    }
}
