/*
 * Converts the combo item tag rows returned by a lastSync-aware query into ComboItemTag objects
 * and appends them to the sync payload. No ID list is built. On failure it logs the full exception
 * text and rethrows it wrapped in an InvalidOperationException.
 */
using System;
using System.Linq;
using System.Reflection;
using RalsaZo.DataAccess;
using RalsaZo.Models.Sync;

namespace RalsaZo.Business.Sync
{
    public partial class SyncBusiness
    {
        private void FillSyncDataComboItemTags(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // ToList materialises the query result once, before the loop starts.
                var tags = new SyncDataAccess(installAttributes, logger).ComboItemTagsSyncList(lastSync).ToList();

                foreach (var tag in tags)
                {
                    // Each row becomes a new ComboItemTag whose string ID is the numeric
                    // ComboItemTagID; for example, 42 becomes "42".
                    var obj = new ComboItemTag();
                    obj.ID = tag.ComboItemTagID.ToString();
                    obj.ComboItemTagID = tag.ComboItemTagID;
                    obj.ComboItemID = tag.ComboItemID;
                    obj.TagID = tag.TagID;
                    obj.Name = tag.Name;
                    obj.IsExtra = tag.IsExtra;

                    // This appends rather than assigns, so syncData.ComboItemTags must already be
                    // a list. Entries already in it are kept, and calling the method twice would
                    // add every tag again.
                    syncData.ComboItemTags.Add(obj);
                }
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"ComboItemTags\" para enviar para o PDV -- {ex.ToString()}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
