/*
 * Reads every row of the ButtonGroups table into the sync ButtonGroup model, using the transaction
 * given at construction. The query has no filter or ORDER BY, so rows come back in whatever order
 * SQLite returns.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Grupos de botões do cardápio (tabela ButtonGroups do arquivo SQLite)
    /// </summary>
    class ButtonGroup : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public ButtonGroup(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.ButtonGroup> ListButtonGroups()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.ButtonGroups);

            return ExecuteList<RalsaZo.Models.Sync.ButtonGroup>(transaction, sqlStatement);
        }
    }
}
