/*
 * Returns the list of discount campaign types from the DiscountCampaignTypeList procedure.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Catalog
{
    public class DiscountCampaignTypeDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DiscountCampaignTypeDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Lista os tipos de campanha de desconto
        /// </summary>
        public List<DiscountCampaignType> List()
        {
            // Parameters are null, so unlike the other calls no installID is sent and the result
            // does not depend on the client.
            return Database.Query<DiscountCampaignType>("DiscountCampaignTypeList", null, logger);
        }
    }
}
