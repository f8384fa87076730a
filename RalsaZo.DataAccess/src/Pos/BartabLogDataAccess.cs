/*
 * Records one bartab log row per call by packing the caller's counts, totals and identifiers into
 * a DynamicParameters set and running BartabLogInsert on the RalsaZo database, with nothing read
 * back. The installation's ClientId is always added as installID, so each row is tied to the
 * configured install.
 */
using System;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Pos;
using RalsaZo.Utils;
using RalsaZo.Models.Common;

namespace RalsaZo.DataAccess.Pos
{
    public class BartabLogDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BartabLogDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void InsertBartabLog(string bartabLogID, BartabLogType bartabLogTypeID, Consumption consumption, DateTime date, decimal consumptionTotal,
                                            int clientQuantity, int consumptionItemQuantity, int barTabNumber,
                                            int quantityAvailableBartab, int quantityUsedBartab, string couponOfflineID, string itemID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("bartabLogID", bartabLogID);
            // The enum is added as it is, whereas PBMAuthDataAccess casts its enum to int before
            // adding it.
            parameters.Add("bartabLogTypeID", bartabLogTypeID);
            parameters.Add("quantityAvailableBartab", quantityAvailableBartab);
            parameters.Add("quantityUsedBartab", quantityUsedBartab);
            parameters.Add("date", date);
            parameters.Add("consumptionTotal", consumptionTotal);
            // clientQuantity goes out under the name consumptionClientQuantity. The names in these
            // Add calls, not the C# argument names, are what the command receives.
            parameters.Add("consumptionClientQuantity", clientQuantity);
            parameters.Add("consumptionItemQuantity", consumptionItemQuantity);
            parameters.Add("barTabNumber", barTabNumber);
            // A null consumption is accepted: isCourtesy then falls back to false and
            // courtesyLimit is sent as null instead of throwing.
            parameters.Add("isCourtesy", consumption?.IsCourtesy ?? false);
            parameters.Add("courtesyLimit", consumption?.CourtesyLimit);
            parameters.Add("couponOfflineID", couponOfflineID);
            parameters.Add("itemID", itemID);

            Database.Execute(DatabaseEnum.RalsaZo, "BartabLogInsert", parameters, this.logger, 180);
        }
    }
}
