/*
 * Reads the whole ItemCategoryNotes table into RalsaZo sync ItemCategoryNote models through
 * ExecuteList, on the caller's transaction.
 */
using RalsaZo.Models.Sync;
using CyraRel.Models;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    class ItemCategoryNote : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public ItemCategoryNote(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        /// <summary>
        /// The model type is written in full because inside this class the bare name
        /// ItemCategoryNote refers to the class itself.
        /// </summary>
        public List<RalsaZo.Models.Sync.ItemCategoryNote> ListItemCategoryNotes()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.ItemCategoryNotes);
            return ExecuteList<RalsaZo.Models.Sync.ItemCategoryNote>(transaction, sqlStatement);
        }
    }

}
