/*
 * Reads every row of the Companies table into the sync Company model, using the transaction given
 * at construction. The query has no filter or ORDER BY, so row order follows SQLite.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Empresas sincronizadas do ERP (tabela Companies do arquivo SQLite)
    /// </summary>
    class Company : BaseDataAccess
    {
        DatabaseTransaction transaction;

        public Company(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public List<RalsaZo.Models.Sync.Company> ListCompanies()
        {
            var sqlStatement = string.Format("SELECT * FROM {0}", TablesEnum.Companies);

            return ExecuteList<RalsaZo.Models.Sync.Company>(transaction, sqlStatement);
        }
    }
}
