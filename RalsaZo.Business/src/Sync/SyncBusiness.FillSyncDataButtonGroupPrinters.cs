/*
 * Fills the button group printers in the sync payload. It reads the full table, and on an
 * incremental sync it stores all current IDs, then keeps only the printers changed after lastSync.
 * Any failure is logged and rethrown wrapped in an InvalidOperationException.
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
        private void FillSyncDataButtonGroupPrinters(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // There is no lastSync argument, so the full set is fetched and filtered in
                // memory.
                List<ButtonGroupPrinter> buttonGroupPrinters = new SyncDataAccess(installAttributes, logger).ButtonGroupPrinterSyncList();

                // This must come before the filter, or the ID list would hold only the changed
                // rows.
                if (lastSync.HasValue)
                    syncData.ButtonGroupPrintersIdsList = buttonGroupPrinters.Select(a => a.ID).ToList();

                if (lastSync.HasValue)
                    buttonGroupPrinters = buttonGroupPrinters.Where(a => a.LastChange.GetTimestamp() > lastSync.GetTimestamp()).ToList();

                syncData.ButtonGroupPrinters = buttonGroupPrinters;
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"ButtonGroupPrinters\" para enviar para o PDV -- {ex.Message}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
