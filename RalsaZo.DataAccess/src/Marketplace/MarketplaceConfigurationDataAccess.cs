/*
 * Reads and writes the marketplace configuration for the current install, using the ClientId from
 * InstallAttributes as installID. Get runs MarketplaceConfigurationGet, which yields two result
 * sets: configuration rows and shipping rows. It takes the first configuration row and attaches
 * the shipping rows to it. Insert and Update send the same 24 parameters, installID plus the
 * configuration fields, to MarketplaceConfigurationInsert and MarketplaceConfigurationUpdate
 * respectively. The caller decides which of the two to call, and neither returns a result.
 */
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using RalsaZo.Utils;
using Dapper;

namespace RalsaZo.DataAccess.Marketplace
{
    public class MarketplaceConfigurationDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public MarketplaceConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public MarketplaceConfiguration Get()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            // The generic arguments follow the result-set order: the first set maps to
            // MarketplaceConfiguration and the second to MarketplaceConfigurationShipping.
            // Swapping them would map each set to the wrong type.
            ResultMultiple<MarketplaceConfiguration, MarketplaceConfigurationShipping> result = Database.QueryMultiple<MarketplaceConfiguration, MarketplaceConfigurationShipping>("MarketplaceConfigurationGet", parameters, logger);

            // Only the first configuration row is used and any further rows are dropped. When
            // there are no rows, configuration is null and the method returns null, so callers
            // have to handle that case.
            MarketplaceConfiguration configuration = result.Result1.FirstOrDefault();

            // Shipping rows are attached only when a configuration row was found. If the first set
            // is empty, the shipping set is discarded even when it has rows.
            if (configuration != null)
                configuration.ShippingConfigurationList = result.Result2;

            return configuration;
        }

        public void Insert(MarketplaceConfiguration config)
        {
            DynamicParameters parameters = new DynamicParameters();
            // installID is taken from InstallAttributes rather than from config, so the row is
            // written under this instance's install whatever the object holds.
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("officialName", config.OfficialName);
            parameters.Add("cnpj", config.Cnpj);
            parameters.Add("contactEmail", config.ContactEmail);
            parameters.Add("contactPhone", config.ContactPhone);
            parameters.Add("notificationEmail", config.NotificationEmail);
            parameters.Add("configurationActive", config.ConfigurationActive);
            parameters.Add("lastUpdateDate", config.LastUpdateDate);
            parameters.Add("lastExecuteDate", config.LastExecuteDate);
            parameters.Add("publishRequestDate", config.PublishRequestDate);
            parameters.Add("publishedDate", config.PublishedDate);
            parameters.Add("aboutText", config.AboutText);
            parameters.Add("policyText", config.PolicyText);
            parameters.Add("addressStreet", config.AddressStreet);
            parameters.Add("addressNumber", config.AddressNumber);
            parameters.Add("addressComplement", config.AddressComplement);
            parameters.Add("addressZipcode", config.AddressZipcode);
            parameters.Add("addressCity", config.AddressCity);
            parameters.Add("addressState", config.AddressState);
            parameters.Add("addressCountry", config.AddressCountry);
            parameters.Add("addressQuarter", config.AddressQuarter);
            parameters.Add("ie", config.Ie);
            parameters.Add("maximumOrderValue", config.MaximumOrderValue);
            parameters.Add("minimumOrderValue", config.MinimumOrderValue);

            Database.Execute("MarketplaceConfigurationInsert", parameters, logger);
        }

        /// <summary>
        /// Sends the same 24 parameters as Insert and differs only in the command name, so a field
        /// added to MarketplaceConfiguration has to be added in both methods to reach the database.
        /// Neither method sends ShippingConfigurationList, so shipping rows are not written here.
        /// </summary>
        public void Update(MarketplaceConfiguration config)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("officialName", config.OfficialName);
            parameters.Add("cnpj", config.Cnpj);
            parameters.Add("contactEmail", config.ContactEmail);
            parameters.Add("contactPhone", config.ContactPhone);
            parameters.Add("notificationEmail", config.NotificationEmail);
            parameters.Add("configurationActive", config.ConfigurationActive);
            parameters.Add("lastUpdateDate", config.LastUpdateDate);
            parameters.Add("lastExecuteDate", config.LastExecuteDate);
            parameters.Add("publishRequestDate", config.PublishRequestDate);
            parameters.Add("publishedDate", config.PublishedDate);
            parameters.Add("aboutText", config.AboutText);
            parameters.Add("policyText", config.PolicyText);
            parameters.Add("addressStreet", config.AddressStreet);
            parameters.Add("addressNumber", config.AddressNumber);
            parameters.Add("addressComplement", config.AddressComplement);
            parameters.Add("addressZipcode", config.AddressZipcode);
            parameters.Add("addressCity", config.AddressCity);
            parameters.Add("addressState", config.AddressState);
            parameters.Add("addressCountry", config.AddressCountry);
            parameters.Add("addressQuarter", config.AddressQuarter);
            parameters.Add("ie", config.Ie);
            parameters.Add("maximumOrderValue", config.MaximumOrderValue);
            parameters.Add("minimumOrderValue", config.MinimumOrderValue);

            Database.Execute("MarketplaceConfigurationUpdate", parameters, logger);
        }
    }
}
