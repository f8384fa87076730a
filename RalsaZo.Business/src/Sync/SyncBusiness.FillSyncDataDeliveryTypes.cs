/*
 * Fills the delivery types in the sync payload from a query that receives lastSync. On an
 * incremental sync it also stores the IDs of the returned rows. Failures are logged and rethrown
 * wrapped in an InvalidOperationException.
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
        private void FillSyncDataDeliveryTypes(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // No in-memory change filter follows, so the rows sent are exactly the ones this
                // query returns.
                List<DeliveryType> deliveryTypes = new SyncDataAccess(installAttributes, logger).DeliveryTypeSyncList(lastSync);

                // The ID list comes from the same rows that are sent, so it is only as complete as
                // the query result.
                if (lastSync.HasValue)
                    syncData.DeliveryTypesIdsList = deliveryTypes.Select(a => (long)a.DeliveryTypeID).ToList();

                syncData.DeliveryTypes = deliveryTypes;
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"DeliveryTypes\" para enviar para o PDV -- {ex.Message}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
