/*
 * Looks up a client region for a neighborhood code within the current install, through the
 * procedure ClientRegionGetByNeighborhoodCode.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Sale
{
    public class RegionDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public RegionDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// The code is passed as a decimal under the lowercase parameter name neighborhoodCode, and
        /// the first matching row is mapped to ClientRegion. The result comes from
        /// Database.QueryFirstOrDefault, so with several matches only the first is used.
        /// </summary>
        public ClientRegion GetRegionByNeighborhoodCode(decimal neighborhoodCode)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("neighborhoodCode", neighborhoodCode);

            return Database.QueryFirstOrDefault<ClientRegion>("ClientRegionGetByNeighborhoodCode", parameters, logger);
        }
    }
}
