/*
 * Reads the whole ItemCategories table into RalsaZo sync ItemCategory models through ExecuteList,
 * on the caller's transaction.
 */
using RalsaZo.Models.Sync;
using CyraRel.Models;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    class ItemCategory : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public ItemCategory(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        /// <summary>
        /// The model type is written in full because inside this class the bare name ItemCategory
        /// refers to the class itself.
        /// </summary>
        public List<RalsaZo.Models.Sync.ItemCategory> ListItemCategories()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.ItemCategories);
            return ExecuteList<RalsaZo.Models.Sync.ItemCategory>(transaction, sqlStatement);
        }
    }

}
