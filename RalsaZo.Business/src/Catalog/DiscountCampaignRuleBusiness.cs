/*
 * Deletes a discount campaign rule by handing the campaign ID, rule ID and type to a
 * DiscountCampaignRuleDataAccess, which is created for each call from the stored install
 * attributes and logger.
 */
namespace RalsaZo.Business.Catalog
{
    using RalsaZo.DataAccess.Catalog;
    using RalsaZo.Erp.Interfaces.Logging;
    using RalsaZo.Models.Common;

    public class DiscountCampaignRuleBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DiscountCampaignRuleBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// All three values are passed on unchanged; nothing in this method checks them.
        /// </summary>
        public void Delete(int discountCampaignID, int discountCampaignRuleID, int type)
        {
            new DiscountCampaignRuleDataAccess(this.installAttributes, this.logger).Delete(discountCampaignID, discountCampaignRuleID, type);
        }
    }
}
