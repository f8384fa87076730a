/*
 * Fills the item category notes in the sync payload. The full list is read; on an incremental sync
 * every note ID is stored and then only the notes changed after lastSync are kept. Failures are
 * logged and rethrown wrapped in an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaZo.DataAccess;
using RalsaZo.Library;
using RalsaZo.Models.Sync;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        private void FillSyncDataItemCategoryNotes(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // There is no lastSync parameter, so the change filtering happens in memory below.
                List<ItemCategoryNote> itemCategoryNotes = new SyncDataAccess(installAttributes, logger)
                                                        .ItemCategoryNoteSyncList();

                // The IDs are used as they are, with no parsing. The list is captured before
                // filtering, so it names every current note.
                if (lastSync.HasValue)
                    syncData.ItemCategoryNotesIdsList = itemCategoryNotes.Select(a => a.ID).ToList();

                // The comparison is strictly greater-than, so a note stamped exactly at lastSync
                // is not resent.
                if (lastSync.HasValue)
                    itemCategoryNotes = itemCategoryNotes.Where(a => a.LastChange.GetTimestamp() > lastSync.GetTimestamp()).ToList();

                syncData.ItemCategoryNotes = itemCategoryNotes;
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"ItemCategoryNotes\" para enviar para o PDV -- {ex.Message}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
