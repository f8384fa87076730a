/*
 * Converts the tag rows from a lastSync-aware query into Tag objects carrying the ID, the numeric
 * TagID and the Name, and appends them to the sync payload. No ID list is produced. Any failure is
 * logged with the full exception text and rethrown as an InvalidOperationException.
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
        private void FillSyncDataTags(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // Any change filtering is left to this query, because nothing is filtered in
                // memory afterwards.
                var tags = new SyncDataAccess(installAttributes, logger).TagsSyncList(lastSync).ToList();

                foreach (var tag in tags)
                {
                    var obj = new Tag();
                    obj.ID = tag.TagID.ToString();
                    obj.TagID = tag.TagID;
                    obj.Name = tag.Name;

                    // This appends rather than replaces, so syncData.Tags must already exist, and
                    // calling the method twice would add duplicates.
                    syncData.Tags.Add(obj);
                }
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"Tags\" para enviar para o PDV -- {ex.ToString()}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
