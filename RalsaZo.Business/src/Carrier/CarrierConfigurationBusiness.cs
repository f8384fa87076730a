/*
 * Stores and reads carrier partner configurations as JSON through CarrierConfigurationDataAccess.
 * GetPartnersConfiguration turns every stored partner record into a CarrierGlobalConfig, with
 * partner id and name taken from the record, for carrier matching in CarrierBusiness.
 * SaveCompanyPartnerConfig and GetCompanyPartnerConfig serialize and deserialize one partner's
 * ConfigurationSummary, keyed by PartnerId.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Carrier;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using Newtonsoft.Json;

namespace RalsaZo.Business.Carrier
{
    public class CarrierConfigurationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CarrierConfigurationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Partners with null or empty ConfigJson are skipped, not returned as empty configs.
        /// PartnerId and PartnerName always come from the record, overriding any values in the
        /// JSON.
        /// </summary>
        public List<CarrierGlobalConfig> GetPartnersConfiguration()
        {
            List<PartnerConfig> partnersConfiguration = new CarrierConfigurationDataAccess(installAttributes, logger).GetPartnerConfigurationList();
            List<CarrierGlobalConfig> carriersConfiguration = new List<CarrierGlobalConfig>();

            foreach (var partnerConfig in partnersConfiguration)
            {
                CarrierGlobalConfig carrierConfig = new CarrierGlobalConfig();

                if (!string.IsNullOrEmpty(partnerConfig.ConfigJson))
                {
                    carrierConfig = JsonConvert.DeserializeObject<CarrierGlobalConfig>(partnerConfig.ConfigJson);
                    carrierConfig.PartnerId = (int)partnerConfig.PartnerID;
                    carrierConfig.PartnerName = partnerConfig.Name;
                    carriersConfiguration.Add(carrierConfig);
                }
            }
            return carriersConfiguration;
        }

        /// <summary>
        /// The whole summary is serialized and saved under its own PartnerId; the same instance is
        /// returned unchanged.
        /// </summary>
        public ConfigurationSummary SaveCompanyPartnerConfig(ConfigurationSummary configSummary)
        {
            CarrierConfigurationDataAccess carrierConfigurationDataAccess = new CarrierConfigurationDataAccess(installAttributes, logger);
            string jsonConfigSummary = JsonConvert.SerializeObject(configSummary);

            carrierConfigurationDataAccess.CarrierSaveConfiguration(configSummary.PartnerId, jsonConfigSummary);

            return configSummary;
        }

        /// <summary>
        /// Returns null when nothing is stored for the partner, so callers reading fields such as
        /// AlternativeService must check for null first.
        /// </summary>
        public ConfigurationSummary GetCompanyPartnerConfig(int partnerId)
        {
            ConfigurationSummary configSummary = new ConfigurationSummary();
            string configJson = new CarrierConfigurationDataAccess(installAttributes, logger).CarrierGetConfiguration(partnerId);

            if (!string.IsNullOrEmpty(configJson))
            {
                configSummary = JsonConvert.DeserializeObject<ConfigurationSummary>(configJson);
            }
            else
            {
                configSummary = null;
            }

            return configSummary;
        }
    }
}
