/*
 * Reads and changes the BarTabs table and removes consumption data that no tab references anymore.
 * Every command runs in the transaction given to the constructor. A tab is in use when its
 * ConsumptionID is set. Lookups find a tab by number or by consumption. The delete methods remove
 * tabs that are not in use, and the consumptions and consumption items that no tab points to.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Mesas/comandas (tabela BarTabs do arquivo SQLite)
    /// </summary>
    class BarTab : BaseDataAccess
    {
        /// <summary>
        /// Transaction shared by every command of this instance; committing it or rolling it back
        /// is left to the caller.
        /// </summary>
        DatabaseTransaction transaction;

        public BarTab(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.BarTab> ListBarTabs()
        {
            var sqlStatement = string.Format("SELECT * FROM {0} ORDER BY Number", TablesEnum.BarTabs);

            return ExecuteList<RalsaZo.Models.Sync.BarTab>(transaction, sqlStatement);
        }

        public RalsaZo.Models.Sync.BarTab GetBarTabByNumber(int number)
        {
            var sqlStatement = string.Format("SELECT * FROM {0} WHERE Number = @Number", TablesEnum.BarTabs);

            // Returns null when no tab has this number. If several tabs match, the first row
            // returned is used.
            return ExecuteFirst<RalsaZo.Models.Sync.BarTab>(transaction, sqlStatement, new Dictionary<string, object> { { "@Number", number } });
        }

        public RalsaZo.Models.Sync.BarTab GetBarTabByConsumptionID(long consumptionID)
        {
            var sqlStatement = string.Format("SELECT * FROM {0} WHERE ConsumptionID = @ConsumptionID", TablesEnum.BarTabs);

            return ExecuteFirst<RalsaZo.Models.Sync.BarTab>(transaction, sqlStatement, new Dictionary<string, object> { { "@ConsumptionID", consumptionID } });
        }

        public List<RalsaZo.Models.Sync.BarTab> GetBarTabWithConsumption()
        {
            var sqlStatement = string.Format("SELECT * FROM {0} WHERE ConsumptionID IS NOT NULL", TablesEnum.BarTabs);

            return ExecuteList<RalsaZo.Models.Sync.BarTab>(transaction, sqlStatement);
        }

        public void UpdateBarTab(RalsaZo.Models.Sync.BarTab barTab)
        {
            // Writes every property of the tab that has a matching column, except ID, to the row
            // whose ID equals the tab's ID.
            Update(transaction, TablesEnum.BarTabs.ToString(), barTab, "ID");
        }

        /// <summary>
        /// Returns the number of tabs deleted; a tab with a consumption is never deleted here.
        /// </summary>
        public int DeleteBarTabWithoutConsumption()
        {
            var sqlStatement = string.Format("DELETE FROM {0} WHERE ConsumptionID IS NULL", TablesEnum.BarTabs);

            return ExecuteNonQuery(transaction, sqlStatement);
        }

        /// <summary>
        /// Itens dos consumos que não estão mais em nenhuma comanda (fechados ou cancelados)
        /// </summary>
        public int DeleteInactiveConsumptionItems()
        {
            // The subquery excludes NULL because NOT IN against a list containing NULL matches no
            // row at all. For example, with tabs holding consumptions 5 and NULL, every item whose
            // ConsumptionID is not 5 is deleted.
            var sqlStatement = string.Format("DELETE FROM {0} WHERE ConsumptionID NOT IN (SELECT ConsumptionID FROM {1} WHERE ConsumptionID IS NOT NULL)", TablesEnum.ConsumptionItems, TablesEnum.BarTabs);

            return ExecuteNonQuery(transaction, sqlStatement);
        }

        /// <summary>
        /// Consumos que não estão mais em nenhuma comanda (fechados ou cancelados)
        /// </summary>
        public int DeleteInactiveConsumptions()
        {
            // The same rule as for the items, applied to the ID of the consumption itself. It
            // returns the number of consumptions deleted.
            var sqlStatement = string.Format("DELETE FROM {0} WHERE ID NOT IN (SELECT ConsumptionID FROM {1} WHERE ConsumptionID IS NOT NULL)", TablesEnum.Consumptions, TablesEnum.BarTabs);

            return ExecuteNonQuery(transaction, sqlStatement);
        }
    }
}
