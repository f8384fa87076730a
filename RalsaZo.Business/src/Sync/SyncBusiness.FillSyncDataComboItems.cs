/*
 * Maps the combo item rows from a lastSync-aware query into ComboItem objects and appends them to
 * the sync payload. No ID list is produced. Any failure is logged with its full exception text and
 * rethrown as an InvalidOperationException.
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
        private void FillSyncDataComboItems(ref SyncData syncData, DateTime? lastSync)
        {
            try
            {
                // The query result is materialised before mapping, so the query runs only once.
                var comboItems = new SyncDataAccess(installAttributes, logger).ComboItemsSyncList(lastSync).ToList();

                foreach (var comboItem in comboItems)
                {
                    // Each row is copied field by field into a new ComboItem, with its string ID
                    // taken from ComboItemID.
                    var obj = new ComboItem();
                    obj.ID = (comboItem.ComboItemID).ToString();
                    obj.ComboItemID = comboItem.ComboItemID;
                    obj.ComboID = comboItem.ComboID;
                    obj.ItemID = (comboItem.ComboID).ToString();
                    obj.Name = (comboItem.Name);
                    obj.OptionQuantity = comboItem.OptionQuantity;
                    obj.ItemAmount = comboItem.OptionQuantity;

                    // This appends to an existing list, so syncData.ComboItems must not be null; a
                    // null list throws, and the error ends up in the catch.
                    syncData.ComboItems.Add(obj);
                }
            }
            catch (Exception ex)
            {
                string message = $"Erro ao obter os dados de \"ComboItems\" para enviar para o PDV -- {ex.ToString()}";
                logger.WriteError(ex, message, null, MethodBase.GetCurrentMethod());
                throw new InvalidOperationException(message, ex);
            }
        }
    }
}
