/*
 * Returns every row of the Buttons table as model objects through ExecuteList, inside the
 * transaction given to the constructor. No filter or ordering is applied.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Botões do cardápio (tabela Buttons do arquivo SQLite)
    /// </summary>
    class Button : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public Button(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.Button> ListButtons()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.Buttons);

            return ExecuteList<RalsaZo.Models.Sync.Button>(transaction, sqlStatement);
        }
    }
}
