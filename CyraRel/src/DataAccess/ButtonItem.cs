/*
 * Reads every row of the ButtonItems table into the sync ButtonItem model, using the transaction
 * held since construction. There is no filter or ORDER BY, so row order follows SQLite.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Itens dos botões do cardápio (tabela ButtonItems do arquivo SQLite)
    /// </summary>
    class ButtonItem : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public ButtonItem(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.ButtonItem> ListButtonItems()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.ButtonItems);

            return ExecuteList<RalsaZo.Models.Sync.ButtonItem>(transaction, sqlStatement);
        }
    }
}
