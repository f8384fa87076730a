/*
 * Turns the item tag rows from a lastSync-aware query into ItemTag objects and appends them to the
 * sync payload, carrying each row's LastChange along. No ID list is built. Failures are logged
 * with the full exception text and rethrown as an InvalidOperationException.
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
        private void FillSyncDataItemTags(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                var tags = new SyncDataAccess(installAttributes, logger).ItemTagsSyncList(lastSync).ToList();

                foreach (var tag in tags)
                {
                    // Each row becomes a new ItemTag, and its string ID is the numeric ItemTagID
                    // turned into text.
                    var obj = new ItemTag();
                    obj.ID = tag.ItemTagID.ToString();
                    obj.ItemTagID = tag.ItemTagID;
                    obj.ItemID = tag.ItemID;
                    obj.TagID = tag.TagID;
                    obj.Name = tag.Name;
                    obj.LastChange = tag.LastChange;

                    // This appends, so syncData.ItemTags must already be a list, and any existing
                    // entries stay in it.
                    syncData.ItemTags.Add(obj);
                }
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"ItemTags\" para enviar para o PDV -- {ex.ToString()}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
