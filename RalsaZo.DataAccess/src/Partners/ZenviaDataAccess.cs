/*
 * Reads and writes messaging targets, messages and campaigns by running named database commands
 * through the shared Database helper. Every method first adds the installation's ClientId, so each
 * call is scoped to one install, and passes the logger along. The create methods store the
 * returned scalar as the object's ID and return the same instance they were given. CreateMessage
 * can insert a missing target before the message. GetCampaign rebuilds a campaign, its messages
 * and each message's target from one multi-result query.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Partners
{
    public class ZenviaDataAccess
    {
        /// <summary>
        /// Passed only to the Execute calls and to QueryMultiple in GetCampaign; the list queries,
        /// inserts and single-row gets run without it.
        /// </summary>
        private const int defaultTimeOut = 180;

        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        public ZenviaDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// ListClients, ListCommerceClients and ListSuppliers differ only in the command name; each
        /// maps the returned rows to ZenviaTarget and materializes them into a list.
        /// </summary>
        public List<ZenviaTarget> ListClients()
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("installID", installAttributes.ClientId);

            return Database.Query<ZenviaTarget>("ZenviaListClient", dyParam, logger).ToList();
        }

        public List<ZenviaTarget> ListCommerceClients()
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("installID", installAttributes.ClientId);

            return Database.Query<ZenviaTarget>("ZenviaListCommerceClientDatabase", dyParam, logger).ToList();
        }

        public List<ZenviaTarget> ListSuppliers()
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("installID", installAttributes.ClientId);

            return Database.Query<ZenviaTarget>("ZenviaListSupplier", dyParam, logger).ToList();
        }

        public void CampaignSend(int campaignId)
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("installID", installAttributes.ClientId);
            dyParam.Add("CampaignID", campaignId);

            // Nothing is read back here; the command's outcome is not reported to the caller.
            Database.Execute("ZenviaCampaignSend", dyParam, logger, defaultTimeOut);
        }

        public List<ZenviaCampaign> GetCampaignHistory(DateTime? startDate, DateTime? endDate, string campaignName)
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("installID", installAttributes.ClientId);
            // Null dates and a null name are passed through unchanged; no validation or defaulting
            // happens in this method.
            dyParam.Add("StartDate", startDate);
            dyParam.Add("EndDate", endDate);
            dyParam.Add("CampaignName", campaignName);

            return Database.Query<ZenviaCampaign>("ZenviaCampaignHistoryList", dyParam, logger).ToList();
        }

        public ZenviaMessage CreateMessage(ZenviaMessage message)
        {
            // A TargetID of 0 means the target is inserted first, and the returned object, now
            // carrying its new ID, replaces message.Target.
            if (message.TargetID == 0)
            {
                message.Target = CreateTarget(message.Target);
            }
            var dyParam = new DynamicParameters();
            dyParam.Add("InstallID", installAttributes.ClientId);
            // The ID always comes from message.Target rather than TargetID, so Target must be
            // non-null even when TargetID is already set.
            dyParam.Add("TargetID", message.Target.ID);
            // Source is sent as its integer value.
            dyParam.Add("SourceID", (int)message.Source);
            dyParam.Add("SourceKey", message.SourceKey);
            dyParam.Add("Content", message.Content);
            dyParam.Add("Schedule", message.Schedule);

            // The scalar from the insert becomes the message ID on the caller's own instance.
            message.ID = Database.ExecuteScalar("ZenviaMessageInsert", dyParam, logger);

            return message;
        }

        public ZenviaMessage UpdateMessage(ZenviaMessage message)
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("InstallID", installAttributes.ClientId);
            dyParam.Add("MessageID", message.ID);
            dyParam.Add("Schedule", message.Schedule);
            // Only Schedule and LastStatusCode are sent; the message is returned as passed in,
            // without reloading it from the database.
            dyParam.Add("LastStatusCode", message.LastStatusCode);

            Database.Execute("ZenviaMessageUpdate", dyParam, logger, defaultTimeOut);

            return message;
        }

        public ZenviaTarget CreateTarget(ZenviaTarget target)
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("InstallID", installAttributes.ClientId);
            dyParam.Add("PersonID", target.PersonID);
            dyParam.Add("PersonName", target.PersonName);
            dyParam.Add("PhoneNumber", target.PhoneNumber);

            target.ID = Database.ExecuteScalar("ZenviaTargetInsert", dyParam, logger);

            return target;
        }

        public ZenviaCampaign CreateCampaign(ZenviaCampaign campaign)
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("InstallID", installAttributes.ClientId);
            dyParam.Add("CampaignName", campaign.Name);
            dyParam.Add("Content", campaign.Content);

            campaign.ID = Database.ExecuteScalar("ZenviaCampaignInsert", dyParam, logger);

            return campaign;
        }

        public ZenviaCampaign UpdateCampaign(ZenviaCampaign campaign)
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("InstallID", installAttributes.ClientId);
            dyParam.Add("CampaignID", campaign.ID);
            dyParam.Add("Schedule", campaign.Schedule);
            // Only Schedule and Sent are sent here; Name and Content are written only by
            // CreateCampaign.
            dyParam.Add("Sent", campaign.Sent);

            Database.Execute("ZenviaCampaignUpdate", dyParam, logger, defaultTimeOut);

            return campaign;
        }

        public ZenviaCampaign GetCampaign(int campaignId)
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("InstallID", installAttributes.ClientId);
            dyParam.Add("CampaignID", campaignId);

            // The three result sets are read in order: campaign rows, then message rows, then
            // target rows.
            var result = Database.QueryMultiple<ZenviaCampaign, ZenviaMessage, ZenviaTarget>("ZenviaCampaignGet", dyParam, logger, defaultTimeOut);

            // FirstOrDefault yields null when no campaign matches this ID and installation, and
            // null is then returned.
            var campaign = result.Result1.FirstOrDefault();
            if (campaign == null)
            {
                return null;
            }
            // Messages are taken as the second result set without any filtering in this method.
            campaign.Messages = result.Result2;

            var targets = result.Result3;

            foreach (var currentMessage in campaign.Messages)
            {
                // Each message gets the first target whose ID equals its TargetID, or null if none
                // matches; for example, two messages with TargetID 7 share the same target
                // instance.
                currentMessage.Target = targets.Where(target => target.ID == currentMessage.TargetID).FirstOrDefault();
            }

            return campaign;
        }

        public ZenviaMessage GetMessage(int? messageId, int? sourceId, int? sourceKey)
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("InstallID", installAttributes.ClientId);
            dyParam.Add("MessageID", messageId);
            dyParam.Add("SourceID", sourceId);
            dyParam.Add("SourceKey", sourceKey);

            // Any of the three keys may be null; all are passed unchanged, and this call names the
            // command type explicitly as a stored procedure.
            return Database.QueryFirstOrDefault<ZenviaMessage>("ZenviaMessageGet", dyParam, logger, CommandType.StoredProcedure);
        }

        public ZenviaTarget GetTarget(int? targetId, int? personId)
        {
            var dyParam = new DynamicParameters();
            dyParam.Add("InstallID", installAttributes.ClientId);
            dyParam.Add("TargetID", targetId);
            dyParam.Add("PersonID", personId);

            // As in GetMessage, either key may be null and both are sent as given.
            return Database.QueryFirstOrDefault<ZenviaTarget>("ZenviaTargetGet", dyParam, logger, CommandType.StoredProcedure);
        }
    }
}
