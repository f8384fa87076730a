/*
 * Loads the combined item tags into the sync payload by handing lastSync to the data-access query.
 * No ID list or in-memory filter is produced. A failure is logged with its full exception text and
 * rethrown wrapped in an InvalidOperationException.
 */
using System;
using RalsaZo.DataAccess;
using System.Reflection;
using RalsaZo.Models.Sync;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        private void FillSyncDataCombinedItemTags(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // The property is replaced outright with whatever the query returns.
                syncData.CombinedItemTags = new SyncDataAccess(installAttributes, logger).CombinedItemTagSyncList(lastSync);
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"CombinedItemTags\" para enviar para o PDV -- {ex.ToString()}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
