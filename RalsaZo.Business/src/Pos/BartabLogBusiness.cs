/*
 * Writes a batch of bartab log entries to storage, making one data-access call per entry. The
 * class holds only the install settings and logger, which it passes on to the data layer.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.Pos;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Pos;

namespace RalsaZo.Business.Pos
{
    public class BartabLogBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BartabLogBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Entries are inserted in list order and this method opens no transaction. If one insert
        /// throws, earlier entries stay written and later ones are skipped. An empty list does
        /// nothing.
        /// </summary>
        public void InsertBartabLog(List<BartabLog> logs)
        {
            for (var i = 0; i < logs.Count; i++)
            {
                var log = logs[i];

                // A new data-access object is built for each entry. Every field of the log is
                // passed by position, so the argument order must match the data-access signature
                // exactly.
                new BartabLogDataAccess(installAttributes, logger).InsertBartabLog(log.ID, 
                                                                                   log.BartabLogType, 
                                                                                   log.Consumption, 
                                                                                   log.Date, 
                                                                                   log.ConsumptionTotal, 
                                                                                   log.ConsumptionClientQuantity, 
                                                                                   log.ConsumptionItemQuantity, 
                                                                                   log.BartabNumber, 
                                                                                   log.QuantityAvailableBartab, 
                                                                                   log.QuantityUsedBartab, 
                                                                                   log.CouponOfflineID, 
                                                                                   log.ItemID);
            }
        }

    }
}
