/*
 * Reads synced products from the local Items table on the caller's transaction, either every row
 * or only the rows whose ids are given.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;
using System.Linq;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Produtos sincronizados do ERP (tabela Items do arquivo SQLite)
    /// </summary>
    class Item : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public Item(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.Item> ListItems()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.Items);

            return ExecuteList<RalsaZo.Models.Sync.Item>(transaction, sqlStatement);
        }

        public List<RalsaZo.Models.Sync.Item> ListItems(List<long> ids)
        {
            // An empty id list returns an empty list without running any query.
            if (ids.Count == 0)
                return new List<RalsaZo.Models.Sync.Item>();

            // Duplicates are removed first, then each id becomes a numbered parameter. For
            // example, ids 5, 9, 5 give @ID0=5 and @ID1=9, so the query reads "ID IN (@ID0,
            // @ID1)".
            var parameters = ids.Distinct().Select((id, index) => new KeyValuePair<string, object>("@ID" + index, id)).ToDictionary(a => a.Key, a => a.Value);
            var sqlStatement = string.Format("SELECT * FROM {0} WHERE ID IN ({1})", TablesEnum.Items, string.Join(", ", parameters.Keys));

            return ExecuteList<RalsaZo.Models.Sync.Item>(transaction, sqlStatement, parameters);
        }
    }
}
