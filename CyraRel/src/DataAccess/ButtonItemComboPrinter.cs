/*
 * Reads every row of the ButtonItemComboPrinters table into the sync ButtonItemComboPrinter model,
 * using the transaction passed to the constructor. Nothing is filtered or sorted, so rows come
 * back in whatever order SQLite returns.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Impressoras dos itens de combo dos botões (tabela ButtonItemComboPrinters do arquivo SQLite)
    /// </summary>
    class ButtonItemComboPrinter : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public ButtonItemComboPrinter(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.ButtonItemComboPrinter> ListButtonItemComboPrinters()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.ButtonItemComboPrinters);

            return ExecuteList<RalsaZo.Models.Sync.ButtonItemComboPrinter>(transaction, sqlStatement);
        }
    }
}
