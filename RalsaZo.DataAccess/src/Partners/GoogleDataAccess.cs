/*
 * Stores and reads Google Ads campaign payment records for the current install through stored
 * procedures. Each method adds the install's client id to its parameters, so payment lists,
 * inserts and single-campaign lookups are all tied to that install. A payment stored by
 * CampaignOrderPaymentInsert can be read back by its campaign id with GetCampaignOrderPayment.
 */
using Dapper;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Google.Adwords;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalsaZo.Erp.Interfaces.Logging;

namespace RalsaZo.DataAccess.Partners
{
    public class GoogleDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public GoogleDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        public List<GoogleAdwordsPayment> PaymentList()
        {
            var param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            return Database.Query<GoogleAdwordsPayment>("GooglePaymentList", param, logger);
        }
        /// <summary>
        /// Copies each field of the model into a named parameter and returns the first integer the
        /// procedure selects. If it selects no row, FirstOrDefault gives 0, so a 0 result cannot be
        /// told apart from a selected value of 0.
        /// </summary>
        public int CampaignOrderPaymentInsert(CampaignOrderPayment campaignOrder)
        {
            var param = new DynamicParameters();
            param.Add("CampaignID", campaignOrder.CampaignID);
            param.Add("OrderID", campaignOrder.OrderID);
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("AdDate", campaignOrder.AdDate);
            param.Add("AdName", campaignOrder.AdName);
            param.Add("DailyContractedAmount", campaignOrder.DailyContractedAmount);
            param.Add("NumberDaysContracted", campaignOrder.NumberDaysContracted);
            param.Add("Amount", campaignOrder.Amount);
            param.Add("ValueTaxesFees", campaignOrder.ValueTaxesFees);
            return Database.Query<int>("CampaignOrderPaymentInsert", param, logger).FirstOrDefault();
        }
        /// <summary>
        /// Looks the record up by install and campaign id; when no row comes back, the caller
        /// receives the method's default result rather than an exception.
        /// </summary>
        public CampaignOrderPayment GetCampaignOrderPayment(long CampaignID)
        {
            var param = new DynamicParameters();
            param.Add("InstallID", installAttributes.ClientId);
            param.Add("CampaignID", CampaignID);
            return Database.QueryFirstOrDefault<CampaignOrderPayment>("CampaignOrderPaymentGet", param, logger, CommandType.StoredProcedure);
        }
    }
}
