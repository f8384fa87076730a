/*
 * Fills the bar tab change reasons in the sync payload. On an incremental sync (lastSync has a
 * value) it records every current ID, then keeps only the records changed after lastSync. On a
 * full sync it sends the whole list and leaves the ID list untouched. Failures are logged and
 * rethrown as an InvalidOperationException.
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
        private void FillSyncDataBarTabChangeReasonList(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                List<BarTabChangeReason> barTabChangeReasonList = new SyncDataAccess(installAttributes,
                    logger).BarTabChangeReasonSyncList(lastSync);

                // The IDs are captured before the filter below, so the list holds every record the
                // query returned and not just the changed ones. long.Parse throws on a null or
                // non-numeric ID, which ends up in the catch.
                if (lastSync.HasValue)
                    syncData.BarTabChangeReasonListIdsList = barTabChangeReasonList.Select(a => long.Parse(a.ID))
                        .ToList();

                // The comparison is strictly greater-than, so a record stamped exactly at lastSync
                // is dropped. For example, with lastSync at 10:00 and records changed at 09:00 and
                // 11:00, both IDs are sent but only the 11:00 record is.
                if (lastSync.HasValue)
                    barTabChangeReasonList = barTabChangeReasonList.Where(a => a.LastChange.GetTimestamp() >
                                                                             lastSync.GetTimestamp()).ToList();

                syncData.BarTabChangeReasonList = barTabChangeReasonList;
            }
            catch (Exception ex)
            {
                string message =
                    $"Erro ao obter os dados de \"BarTabChangeReason\" para enviar para o PDV -- {ex.Message}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
