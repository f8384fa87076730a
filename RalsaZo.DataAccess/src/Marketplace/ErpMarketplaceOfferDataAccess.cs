/*
 * Lists the marketplace offers for the current install by running the ErpMarketplaceOfferList
 * database command and mapping each returned row to ErpMarketplaceOffer.
 */
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Marketplace
{
    public class ErpMarketplaceOfferDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ErpMarketplaceOfferDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<ErpMarketplaceOffer> ListErpMarketplaceOffer()
        {
            DynamicParameters parameters = new DynamicParameters();
            // The install ID comes from the InstallAttributes given to the constructor, so the
            // offers returned depend on which client this instance was built for.
            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<ErpMarketplaceOffer>("ErpMarketplaceOfferList", parameters, logger);
        }
    }
}
