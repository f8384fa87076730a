/*
 * Reads and writes the current install's B2C platform configurations through stored procedures,
 * each with its carrier rules attached. The full configuration list is cached in Redis for 60
 * minutes under a key built from ClientId. Insert and Update delete that key before writing, so
 * the next GetConfigurationList reloads from the database. The three single-configuration lookups
 * each read four result sets (configurations, carriers, states, cities), keep the first
 * configuration and link each carrier to its state and city by ID. Insert and Update send carriers
 * as a table-valued parameter built by CreateEcommerceCarrierParameter, then return a fresh lookup
 * by platform ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess
{
    public class B2cConfigurationDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public B2cConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }


        /// <summary>
        /// Cache-aside read: any non-null cached list, including an empty one, is returned as is.
        /// Only a cache miss queries b2cConfigurationGetList and stores the result for 60 minutes.
        /// </summary>
        public List<B2cConfiguration> GetConfigurationList()
        {
            // This key must stay identical to the ones built in Insert and Update; otherwise their
            // deletion would leave this cached list stale.
            var dbCacheKey = $"dbcache-b2cconfigurationgetlist-{installAttributes.ClientId.ToString()}";

            var b2cConfigurations = RedisHelper.GetCache<List<B2cConfiguration>>(this.logger, dbCacheKey);

            if (b2cConfigurations != null)
            {
                return b2cConfigurations;
            }

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            b2cConfigurations = Database.Query<B2cConfiguration>("b2cConfigurationGetList", parameters, logger);

            RedisHelper.SetCache<List<B2cConfiguration>>(this.logger, dbCacheKey, b2cConfigurations, TimeSpan.FromMinutes(60));

            return b2cConfigurations;
        }

        /// <summary>
        /// Returns null when the first result set is empty. Otherwise it uses only the first
        /// configuration row and ignores any others.
        /// </summary>
        public B2cConfiguration Get(B2cPlatformEnum b2CPlatformID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("B2CPlatformID", b2CPlatformID);

            // The four type arguments read the result sets in the order configuration, carriers,
            // states, cities, so B2cConfigurationGet has to return them in that order.
            var resultConfiguration = Database.QueryMultiple<B2cConfiguration, EcommerceCarrierConfiguration, Models.Location.State, Models.Location.City>("B2cConfigurationGet", parameters, logger, commandTimeout: 180);

            var config = resultConfiguration.Result1.FirstOrDefault();

            if (config == null)
            {
                return null;
            }

            // Carriers are attached as returned, whatever their count; the loop below only fills
            // in their UF and City.
            config.EcommerceCarriers = resultConfiguration.Result2;

            if (config.EcommerceCarriers != null && config.EcommerceCarriers.Any())
            {
                foreach (var carrier in config.EcommerceCarriers)
                {
                    // Each carrier gets the first state whose StateID matches and the first city
                    // whose CityID matches, or null when none matches. A null result set leaves
                    // that property unchanged.
                    if (resultConfiguration.Result3 != null)
                        carrier.UF = resultConfiguration.Result3.FirstOrDefault(x => x.StateID == carrier.StateID);

                    if (resultConfiguration.Result4 != null)
                        carrier.City = resultConfiguration.Result4.FirstOrDefault(x => x.CityID == carrier.CityID);
                }
            }

            return config;
        }

        /// <summary>
        /// Same steps as Get(B2cPlatformEnum), but also filtered by AppID and run through
        /// B2cConfigurationGetAppId.
        /// </summary>
        public B2cConfiguration Get(string appID, B2cPlatformEnum b2CPlatformID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("AppID", appID);
            parameters.Add("B2CPlatformID", (int)b2CPlatformID);

            var resultConfiguration = Database.QueryMultiple<B2cConfiguration, EcommerceCarrierConfiguration, Models.Location.State, Models.Location.City>("B2cConfigurationGetAppId", parameters, logger, commandTimeout: 180);

            var config = resultConfiguration.Result1.FirstOrDefault();

            if (config == null)
            {
                return null;
            }

            config.EcommerceCarriers = resultConfiguration.Result2;

            if (config.EcommerceCarriers != null && config.EcommerceCarriers.Any())
            {
                foreach (var carrier in config.EcommerceCarriers)
                {
                    if (resultConfiguration.Result3 != null)
                        carrier.UF = resultConfiguration.Result3.FirstOrDefault(x => x.StateID == carrier.StateID);
                    if (resultConfiguration.Result4 != null)
                        carrier.City = resultConfiguration.Result4.FirstOrDefault(x => x.CityID == carrier.CityID);
                }
            }

            return config;
        }


        /// <summary>
        /// Finds the configuration linked to a marketplace order through
        /// B2cConfigurationGetMarketplaceOrderId, handling a missing row and the carrier links the
        /// same way Get does.
        /// </summary>
        public B2cConfiguration GetByMarketplaceOrderID(string marketplaceOrderId, B2cPlatformEnum b2CPlatformID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("MarketplaceOrderId", marketplaceOrderId);
            parameters.Add("B2CPlatformID", (int)b2CPlatformID);

            var resultConfiguration = Database.QueryMultiple<B2cConfiguration, EcommerceCarrierConfiguration, Models.Location.State, Models.Location.City>("B2cConfigurationGetMarketplaceOrderId", parameters, logger, commandTimeout: 180);

            var config = resultConfiguration.Result1.FirstOrDefault();

            if (config == null)
            {
                return null;
            }

            config.EcommerceCarriers = resultConfiguration.Result2;

            if (config.EcommerceCarriers != null && config.EcommerceCarriers.Any())
            {
                foreach (var carrier in config.EcommerceCarriers)
                {
                    if (resultConfiguration.Result3 != null)
                        carrier.UF = resultConfiguration.Result3.FirstOrDefault(x => x.StateID == carrier.StateID);
                    if (resultConfiguration.Result4 != null)
                        carrier.City = resultConfiguration.Result4.FirstOrDefault(x => x.CityID == carrier.CityID);
                }
            }

            return config;
        }

        public B2cConfiguration Insert(B2cConfiguration config)
        {
            var dbCacheKey = $"dbcache-b2cconfigurationgetlist-{installAttributes.ClientId.ToString()}";
            // The cache is cleared before the write, so if the procedure then fails, the list is
            // simply reloaded from the database on the next read.
            RedisHelper.DeleteCache(this.logger, dbCacheKey);

            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ApiKey", config.ApiKey);
            parameters.Add("AppDomain", config.AppDomain);
            parameters.Add("B2cPlatformID", config.B2cPlatformID);
            parameters.Add("AppID", config.AppID);
            parameters.Add("StockLocationID", config.StockLocationID);
            parameters.Add("EndpointURL", config.EndpointURL);
            parameters.Add("Username", config.Username);
            parameters.Add("Password", config.Password);
            parameters.Add("JsonObject", config.JsonObject);
            // Carriers are sent as a dbo.B2cCarrierConfigurationTableType table; a null or empty
            // list still sends the table, with no rows.
            parameters.Add("Carrier", Database.GetTableValueParameter(CreateEcommerceCarrierParameter(config.EcommerceCarriers), "dbo.B2cCarrierConfigurationTableType"));

            Database.Execute("B2cConfigurationInsert", parameters, logger, commandTimeout: 180);

            // Reads the saved configuration back by platform ID only, through
            // Get(B2cPlatformEnum), so it returns the first row B2cConfigurationGet yields for
            // this install and platform.
            return Get(config.B2cPlatformID);
        }

        /// <summary>
        /// Unlike Insert, this sends IsActive and leaves out StockLocationID, EndpointURL, Username
        /// and Password. Carriers are sent again as a complete table.
        /// </summary>
        public B2cConfiguration Update(B2cConfiguration config)
        {
            var dbCacheKey = $"dbcache-b2cconfigurationgetlist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(this.logger, dbCacheKey);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ApiKey", config.ApiKey);
            parameters.Add("AppDomain", config.AppDomain);
            parameters.Add("b2cPlatformID", config.B2cPlatformID);
            parameters.Add("AppID", config.AppID);
            parameters.Add("IsActive", config.IsActive);
            parameters.Add("JsonObject", config.JsonObject);
            parameters.Add("Carrier", Database.GetTableValueParameter(CreateEcommerceCarrierParameter(config.EcommerceCarriers), "dbo.B2cCarrierConfigurationTableType"));

            Database.Execute("B2cConfigurationUpdate", parameters, logger, commandTimeout: 180);

            return Get(config.B2cPlatformID);
        }

        /// <summary>
        /// Looks up the platform by config.B2cPlatformID alone; no install ID is passed.
        /// </summary>
        public B2cPlatform PlatformGet(B2cConfiguration config)
        {
            var parameters = new DynamicParameters();
            parameters.Add("b2cPlatformID", config.B2cPlatformID);

            return Database.QuerySingleOrDefault<B2cPlatform>("b2cPlatformGet", parameters, logger);
        }

        #region Métodos auxilizares

        /// <summary>
        /// Builds the rows for the carrier table type. Rows.Add fills the columns by position, so
        /// the argument order in the loop must follow the order in which the columns are added.
        /// </summary>
        private DataTable CreateEcommerceCarrierParameter(List<EcommerceCarrierConfiguration> carrierConfigurations)
        {
            var retorno = new DataTable();
            retorno.Columns.Add("State", typeof(string));
            retorno.Columns.Add("MinimumValue", typeof(double));
            retorno.Columns.Add("MaximumValue", typeof(double));
            retorno.Columns.Add("DeliveryTime", typeof(int));
            retorno.Columns.Add("StateID", typeof(int));
            retorno.Columns.Add("CityID", typeof(int));
            retorno.Columns.Add("ZipcodeFrom", typeof(int));
            retorno.Columns.Add("ZipcodeTo", typeof(int));
            retorno.Columns.Add("B2cPlaformID", typeof(int));

            if (carrierConfigurations != null && carrierConfigurations.Count > 0)
            {
                foreach (var carrier in carrierConfigurations)
                {
                    retorno.Rows.Add(carrier.State, carrier.MinimumValue, carrier.MaximumValue, carrier.DeliveryTime, carrier.StateID, carrier.CityID, carrier.ZipcodeFrom, carrier.ZipcodeTo, carrier.B2cPlaformID);
                }
            }

            return retorno;
        }

        #endregion
    }
}
