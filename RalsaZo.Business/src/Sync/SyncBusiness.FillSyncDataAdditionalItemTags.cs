/*
 * Loads the additional item tags into the sync payload by passing lastSync straight to the
 * data-access query. On any failure it logs the full exception text, including the stack trace,
 * and rethrows it wrapped in an InvalidOperationException.
 */
using System;
using RalsaZo.DataAccess;
using System.Reflection;
using RalsaZo.Models.Sync;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        private void FillSyncDataAdditionalItemTags(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // No ID list is built here, and no filtering is done in memory, so any change
                // filtering is up to this query.
                syncData.AdditionalItemTags = new SyncDataAccess(installAttributes, logger).AdditionalItemTagSyncList(lastSync);
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"AdditionalItemTags\" para enviar para o PDV -- {ex.ToString()}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
