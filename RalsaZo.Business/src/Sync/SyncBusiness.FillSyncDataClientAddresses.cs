/*
 * Fills the client addresses in the sync payload. It reads every address, and on an incremental
 * sync it stores all address IDs and keeps only the addresses changed after lastSync. Errors are
 * logged and rethrown as an InvalidOperationException.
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
        private void FillSyncDataClientAddresses(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                List<ClientAddress> clientAddresses = new SyncDataAccess(installAttributes, logger)
                                                        .ClientAddressSyncList();

                // ClientAddressID is widened to long to fit the ID list, so nothing is parsed and
                // there is no format failure here.
                if (lastSync.HasValue)
                    syncData.ClientAddressesIdsList = clientAddresses.Select(a => (long)a.ClientAddressID).ToList();

                // The DateTime values are compared directly instead of through GetTimestamp as the
                // other loaders do, so the ordering follows DateTime comparison. The comparison is
                // still strictly greater-than.
                if (lastSync.HasValue)
                    clientAddresses = clientAddresses.Where(a => a.LastChange > lastSync).ToList();

                syncData.ClientAddresses = clientAddresses;
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"ClientAddress\" para enviar para o PDV -- {ex.Message}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
