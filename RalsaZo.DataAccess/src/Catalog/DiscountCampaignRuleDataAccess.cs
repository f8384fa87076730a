/*
 * Removes one rule from a discount campaign through the DiscountCampaignRuleDelete procedure,
 * sending installAttributes.ClientId as installID to scope the call to the current install.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Catalog
{
    public class DiscountCampaignRuleDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DiscountCampaignRuleDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Exclui uma regra de uma campanha de desconto
        /// </summary>
        public void Delete(int discountCampaignID, int discountCampaignRuleID, int type)
        {
            //Envio parametros
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("discountCampaignID", discountCampaignID);
            // The rule is identified by campaign ID, rule ID and type together, and all three are
            // passed to the procedure.
            parameters.Add("discountCampaignRuleID", discountCampaignRuleID);
            parameters.Add("type", type);
            //Exclui Regra da campanha de desconto
            Database.Execute("DiscountCampaignRuleDelete", parameters, logger, 180);
        }
    }
}
