/*
 * Lists discount campaign types by creating a DiscountCampaignTypeDataAccess from the stored
 * install attributes and logger and returning its list as is.
 */
namespace RalsaZo.Business.Catalog
{
    using RalsaZo.DataAccess.Catalog;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Catalog;
    using RalsaZo.Models.Common;
    using RalsaZo.Models.Sale;
    using System.Collections.Generic;

    public class DiscountCampaignTypeBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DiscountCampaignTypeBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// A new data access object is created on every call, so this class caches nothing between
        /// calls.
        /// </summary>
        public List<DiscountCampaignType> List()
        {
            return new DiscountCampaignTypeDataAccess(this.installAttributes, this.logger).List();
        }
    }
}
