/*
 * Looks up the client region that a neighborhood belongs to. Each call builds a new
 * RegionDataAccess with the install's attributes and logger.
 */
using RalsaZo.DataAccess.Sale;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Sale;

namespace RalsaZo.Business.Sale
{
    public class RegionBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public RegionBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Passes the neighborhood code through unchanged and returns what the data access reads,
        /// with no caching or checks here.
        /// </summary>
        public ClientRegion GetRegionByNeighborhoodCode(decimal neighborhoodCode)
        {
            return new RegionDataAccess(installAttributes, logger).GetRegionByNeighborhoodCode(neighborhoodCode);
        }
    }
}
