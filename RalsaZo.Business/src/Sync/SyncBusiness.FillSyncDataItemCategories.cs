/*
 * Fills the item categories in the sync payload. It reads all of them, and when lastSync is set it
 * stores every category ID as a long and keeps only the categories changed after lastSync. Errors
 * are logged and rethrown as an InvalidOperationException.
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
        private void FillSyncDataItemCategories(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // The query takes no lastSync, so the full category list is read on every sync.
                List<ItemCategory> itemCategories = new SyncDataAccess(installAttributes, logger)
                                                        .ItemCategorySyncList();

                // This is done before filtering so deleted-or-kept decisions can rely on the
                // complete set; long.Parse throws on a non-numeric ID.
                if (lastSync.HasValue)
                    syncData.ItemCategoriesIdsList = itemCategories.Select(a => long.Parse(a.ID)).ToList();

                // For example, with lastSync at 08:00, a category changed at 07:59 is dropped and
                // one changed at 08:01 is sent.
                if (lastSync.HasValue)
                    itemCategories = itemCategories.Where(a => a.LastChange.GetTimestamp() > lastSync.GetTimestamp()).ToList();

                syncData.ItemCategories = itemCategories;
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"ItemCategories\" para enviar para o PDV -- {ex.Message}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
