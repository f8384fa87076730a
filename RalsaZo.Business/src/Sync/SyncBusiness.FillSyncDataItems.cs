/*
 * Fills the items in the sync payload from the cached item list. Which items are listed depends on
 * the fiscal-document flag, the stock location and the first company's stock setting. On an
 * incremental sync it stores all item IDs and keeps only changed items, then sets a normalised
 * search name on each item. Errors are logged with the full exception text and rethrown.
 */
using System;
using System.Linq;
using System.Reflection;
using RalsaZo.Library;
using RalsaZo.Models.Sync;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        private void FillSyncDataItems(ref SyncData syncData, DateTime? lastSync, bool useFiscalDocument, int? StockLocationID = null)
        {
            try
            {
                // The first company's EnableStockPdv is read here, so syncData.Companies must
                // already be filled. An empty list passes null, and a null Companies throws.
                var items = ListItemsWithCache(false, useFiscalDocument, StockLocationID, syncData.Companies.FirstOrDefault()?.EnableStockPdv).ToList();
                // Every item ID is parsed as a long before filtering, so the list covers all the
                // cached items.
                if (lastSync.HasValue)
                    syncData.ItemsIdsList = items.Select(a => long.Parse(a.ID)).ToList();

                // This uses lastSync.Value directly, where the other loaders pass the nullable
                // value. Only items stamped strictly after lastSync remain.
                if (lastSync.HasValue)
                    items = items.Where(a => a.LastChange.GetTimestamp() > lastSync.Value.GetTimestamp()).ToList();

                foreach (var item in items)
                {
                    // ClearName is the Name with special characters removed and then lowercased.
                    // It is computed only for the items being sent, and a null Name would throw
                    // and end in the catch.
                    item.ClearName = item.Name.RemoveSpecialCharacters(false, true, true, true, "").ToLower();
                }

                syncData.Items = items;
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"Items\" para enviar para o PDV -- {ex.ToString()}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
