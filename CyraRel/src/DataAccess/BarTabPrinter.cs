/*
 * Reads the production printers linked to bar tabs, all in the transaction given to the
 * constructor. The list can cover every tab or only the tab with a given number.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Impressoras de produção de cada mesa/comanda (tabela BarTabPrinters do arquivo SQLite)
    /// </summary>
    class BarTabPrinter : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public BarTabPrinter(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.BarTabPrinter> ListBarTabPrinters()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.BarTabPrinters);

            return ExecuteList<RalsaZo.Models.Sync.BarTabPrinter>(transaction, sqlStatement);
        }

        public List<RalsaZo.Models.Sync.BarTabPrinter> ListBarTabPrintersOfBarTab(int barTabNumber)
        {
            // The join compares the tab's ID cast to INTEGER with BarTabID and then filters by tab
            // number. A number that matches no tab gives an empty list.
            var sqlStatement = string.Format("SELECT p.* FROM {0} p INNER JOIN {1} b ON CAST(b.ID AS INTEGER) = p.BarTabID WHERE b.Number = @Number", TablesEnum.BarTabPrinters, TablesEnum.BarTabs);

            return ExecuteList<RalsaZo.Models.Sync.BarTabPrinter>(transaction, sqlStatement, new Dictionary<string, object> { { "@Number", barTabNumber } });
        }
    }
}
