/*
 * Fills the sellers in the sync payload from the cached seller list. It drops sellers without an
 * ID, stores all remaining IDs on an incremental sync, and keeps only the sellers changed after
 * lastSync. Failures are logged and rethrown wrapped in an InvalidOperationException.
 */
using System;
using System.Linq;
using System.Reflection;
using RalsaZo.Models.Sync;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        private void FillSyncDataSellers(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                var sellers = ListSellersWithCache(false);

                // Removing null or empty IDs first keeps long.Parse below from failing on them. A
                // non-empty but non-numeric ID would still throw.
                sellers = sellers.Where(a => !string.IsNullOrEmpty(a.ID)).ToList();

                // The IDs are taken after the empty-ID filter but before the change filter, so
                // they cover every seller that has an ID.
                if (lastSync.HasValue)
                    syncData.SellersIdsList = sellers.Select(a => long.Parse(a.ID)).ToList();

                if (lastSync.HasValue)
                    sellers = sellers.Where(a => a.LastChange.GetTimestamp() > lastSync.GetTimestamp()).ToList();

                syncData.Sellers = sellers;
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"Sellers\" para enviar para o PDV -- {ex.Message}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
