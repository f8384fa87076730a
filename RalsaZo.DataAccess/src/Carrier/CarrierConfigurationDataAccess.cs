/*
 * Reads and writes per-partner carrier configuration through stored procedures. Every call is
 * scoped to the install by passing installAttributes.ClientId. The configuration travels as a raw
 * JSON string in both directions, so parsing it is left to callers. CarrierSaveConfiguration and
 * CarrierGetConfiguration pair up on the same partner ID.
 */
using Dapper;
using RalsaZo.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RalsaZo.DataAccess.Carrier
{
    public class CarrierConfigurationDataAccess
    {
        /// <summary>
        /// Source of ClientId, which is sent as the install parameter on each procedure call below.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CarrierConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Lists the partner configuration rows for the current install; unlike the other two
        /// methods it takes no partner ID.
        /// </summary>
        public List<PartnerConfig> GetPartnerConfigurationList()
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("InstallId", installAttributes.ClientId);

            return RalsaZo.Utils.Database.Query<PartnerConfig>("PartnersConfigGet", sqlParameters, this.logger);
        }

        public void CarrierSaveConfiguration(int partnerId, string configJson)
        {
            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("InstallID", installAttributes.ClientId);
            sqlParameters.Add("PartnerID", partnerId);
            sqlParameters.Add("ConfigJson", configJson);

            Database.Execute("CompanyPartnerConfigSave", sqlParameters, this.logger, 180);
        }


        public string CarrierGetConfiguration(int partnerId)
        {
            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("InstallID", installAttributes.ClientId);
            sqlParameters.Add("PartnerID", partnerId);

            // Uses a first-or-default query for a single string, so a partner with no saved
            // configuration comes back as the default string value, null, which callers must
            // handle.
            return RalsaZo.Utils.Database.QueryFirstOrDefault<string>("CarrierConfigurationGet", sqlParameters, this.logger, CommandType.StoredProcedure);
        
        }

    }


}
