/*
 * Reads every row of the ButtonGroupPrinters table into the sync ButtonGroupPrinter model, using
 * the transaction stored at construction. No filter or ORDER BY is applied, so the row order is
 * whatever SQLite returns.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Impressoras dos grupos de botões (tabela ButtonGroupPrinters do arquivo SQLite)
    /// </summary>
    class ButtonGroupPrinter : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public ButtonGroupPrinter(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.ButtonGroupPrinter> ListButtonGroupPrinters()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.ButtonGroupPrinters);

            return ExecuteList<RalsaZo.Models.Sync.ButtonGroupPrinter>(transaction, sqlStatement);
        }
    }
}
