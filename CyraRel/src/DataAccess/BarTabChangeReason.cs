/*
 * Returns every row of the bar tab change reason table as model objects, using the transaction
 * passed to the constructor. No filter or ORDER BY is applied, so the order is whatever SQLite
 * returns.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Motivos de transferência/cancelamento de comanda (tabela BarTabChangeReasonList do arquivo SQLite)
    /// </summary>
    class BarTabChangeReason : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public BarTabChangeReason(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.BarTabChangeReason> ListBarTabChangeReason()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.BarTabChangeReasonList);

            return ExecuteList<RalsaZo.Models.Sync.BarTabChangeReason>(transaction, sqlStatement);
        }
    }
}
