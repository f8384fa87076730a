/*
 * Fills the deliverymen in the sync payload. The lastSync-aware query result is turned, on an
 * incremental sync, into a list of all the returned IDs, and then filtered down to the entries
 * changed after lastSync. Errors are logged and rethrown as an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaZo.DataAccess;
using RalsaZo.Models.Sync;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        private void FillSyncDataDeliverymanList(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // lastSync goes to the query and is also used to filter in memory below, so the
                // IDs reflect the query's rows.
                List<Deliveryman> deliverymanList = new SyncDataAccess(installAttributes, logger)
                    .DeliverymanSyncList(lastSync);

                // Each ID string is parsed as a long. A null or non-numeric ID throws, which ends
                // in the catch.
                if (lastSync.HasValue)
                    syncData.DeliverymanIdsList = deliverymanList.Select(a => long.Parse(a.ID)).ToList();

                // Strictly greater-than: a deliveryman changed exactly at lastSync is left out.
                if (lastSync.HasValue)
                    deliverymanList = deliverymanList.Where(a => a.LastChange.GetTimestamp() >
                                                                 lastSync.GetTimestamp()).ToList();

                syncData.DeliverymanList = deliverymanList;
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"Deliveryman\" para enviar para o PDV -- {ex.Message}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
