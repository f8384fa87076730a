/*
 * Lists ConsumptionPrinters rows for a bar tab identified by its Number, using the transaction
 * given at construction.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Impressoras que já receberam itens do consumo de cada mesa/comanda (tabela ConsumptionPrinters do arquivo SQLite)
    /// </summary>
    class ConsumptionPrinter : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public ConsumptionPrinter(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.ConsumptionPrinter> ListConsumptionPrintersOfBarTab(int barTabNumber)
        {
            // The join goes through BarTabs because printer rows hold the tab's ID, not its
            // number. b.ID is cast to INTEGER so that it compares numerically with p.BarTabID, and
            // only the ConsumptionPrinters columns are selected.
            var sqlStatement = string.Format("SELECT p.* FROM {0} p INNER JOIN {1} b ON CAST(b.ID AS INTEGER) = p.BarTabID WHERE b.Number = @Number", TablesEnum.ConsumptionPrinters, TablesEnum.BarTabs);

            return ExecuteList<RalsaZo.Models.Sync.ConsumptionPrinter>(transaction, sqlStatement, new Dictionary<string, object> { { "@Number", barTabNumber } });
        }
    }
}
