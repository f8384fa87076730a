/*
 * Reads the whole Grids table into RalsaZo sync Grid models through ExecuteList, on the caller's
 * transaction.
 */
using RalsaZo.Models.Sync;
using CyraRel.Models;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    class Grid : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public Grid(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        /// <summary>
        /// The model type is written in full because inside this class the bare name Grid refers to
        /// the class itself.
        /// </summary>
        public List<RalsaZo.Models.Sync.Grid> ListGrids()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.Grids);

            return ExecuteList<RalsaZo.Models.Sync.Grid>(transaction, sqlStatement);
        }
    }
}
