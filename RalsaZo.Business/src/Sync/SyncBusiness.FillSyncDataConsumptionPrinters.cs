/*
 * Fills the consumption printers in the sync payload by reading all of them. On an incremental
 * sync it stores every current printer ID and then keeps only the printers changed after lastSync.
 * Errors are logged and rethrown wrapped in an InvalidOperationException.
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
        private void FillSyncDataConsumptionPrinters(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // There is no lastSync argument, so the full list is read and filtered in memory.
                List<ConsumptionPrinter> consumptionPrinters = new SyncDataAccess(installAttributes, logger).
                    ConsumptionPrinterSyncList();

                // The IDs of these consumption printers are stored in BarTabPrintersIdsList, and
                // they are taken before filtering so every current printer is listed.
                if (lastSync.HasValue)
                    syncData.BarTabPrintersIdsList = consumptionPrinters.Select(a => a.ID).ToList();

                // This keeps only the printers whose LastChange timestamp is strictly later than
                // lastSync.
                if (lastSync.HasValue)
                    consumptionPrinters = consumptionPrinters.Where(a => a.LastChange.GetTimestamp() >
                                                                      lastSync.GetTimestamp()).ToList();

                syncData.ConsumptionPrinters = consumptionPrinters;
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"ConsumptionPrinters\" para enviar para o PDV -- {ex.Message}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
