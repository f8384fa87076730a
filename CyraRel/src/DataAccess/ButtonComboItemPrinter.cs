/*
 * Returns every row of the combo item printer table as model objects, using the transaction passed
 * to the constructor. No filter or ORDER BY is applied, so the rows come back in whatever order
 * SQLite returns them.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Impressoras dos combos dos botões (tabela ButtonComboItemPrinters do arquivo SQLite)
    /// </summary>
    class ButtonComboItemPrinter : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public ButtonComboItemPrinter(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.ButtonComboItemPrinter> ListButtonComboItemPrinters()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.ButtonComboItemPrinters);

            return ExecuteList<RalsaZo.Models.Sync.ButtonComboItemPrinter>(transaction, sqlStatement);
        }
    }
}
