/*
 * Fills the button groups in the sync payload. It reads them all, and when lastSync is set it
 * stores every ID, parsed as a long, and then keeps only the groups changed after lastSync.
 * Failures are logged and rethrown as an InvalidOperationException.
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
        private void FillSyncDataButtonGroups(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                List<ButtonGroup> buttonGroups = new SyncDataAccess(installAttributes, logger).ButtonGroupSyncList();

                // long.Parse throws a FormatException for a null or non-numeric ID, which aborts
                // the whole loader through the catch.
                if (lastSync.HasValue)
                    syncData.ButtonGroupsIdsList = buttonGroups.Select(a => long.Parse(a.ID)).ToList();

                // A group changed exactly at lastSync is excluded because the comparison is
                // strictly greater-than.
                if (lastSync.HasValue)
                    buttonGroups = buttonGroups.Where(a => a.LastChange.GetTimestamp() > lastSync.GetTimestamp()).ToList();

                syncData.ButtonGroups = buttonGroups;
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"ButtonGroups\" para enviar para o PDV -- {ex.Message}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
