/*
 * Reads user rows from the Users table inside a transaction passed in at construction, running
 * each query through ExecuteFirst or ExecuteList from the base class. All single-column lookups
 * share GetUserBy, which puts the column name into the SQL text and binds the value as @Value.
 */
using CyraRel.Models;
using RalsaZo.Models.Sync;
using System.Collections.Generic;
using System.Linq;

namespace CyraRel.DataAccess
{
    /// <summary>
    /// Usuários sincronizados do ERP: operadores e garçons (tabela Users do arquivo SQLite)
    /// </summary>
    class User : BaseDataAccess
    {
        /// <summary>
        /// The transaction is only held here; this class never commits or disposes it.
        /// </summary>
        DatabaseTransaction transaction;

        public User(DatabaseTransaction transaction)
        {
            this.transaction = transaction;
        }

        public RalsaZo.Models.Sync.User GetUser(long id)
        {
            return GetUserBy("ID", id);
        }

        public RalsaZo.Models.Sync.User GetUserByNumber(int number)
        {
            return GetUserBy("Number", number);
        }

        public RalsaZo.Models.Sync.User GetUserByShortPassword(string shortPassword)
        {
            return GetUserBy("ShortPassword", shortPassword);
        }

        /// <summary>
        /// Login gravado criptografado (RC4Helper) pelo ERP
        /// </summary>
        public RalsaZo.Models.Sync.User GetUserByLoginEncrypted(string loginEncrypted)
        {
            // The value is compared with the column as given, so the caller must pass the login
            // already encrypted.
            return GetUserBy("Login", loginEncrypted);
        }

        public RalsaZo.Models.Sync.User GetUserByLoginAndPasswordEncrypted(string loginEncrypted, string passwordEncrypted)
        {
            var sqlStatement = string.Format("SELECT * FROM {0} WHERE Login = @Login AND Password = @Password", TablesEnum.Users);

            return ExecuteFirst<RalsaZo.Models.Sync.User>(transaction, sqlStatement, new Dictionary<string, object> { { "@Login", loginEncrypted }, { "@Password", passwordEncrypted } });
        }

        public List<RalsaZo.Models.Sync.User> ListUsers(List<long> ids)
        {
            // An empty list returns early, so no query runs with an empty IN list.
            if (ids.Count == 0)
                return new List<RalsaZo.Models.Sync.User>();

            // Duplicates are removed before numbering, so ids {7, 7, 9} give @ID0 = 7 and @ID1 =
            // 9.
            var parameters = ids.Distinct().Select((id, index) => new KeyValuePair<string, object>("@ID" + index, id)).ToDictionary(a => a.Key, a => a.Value);
            // With no ORDER BY, rows come back in database order, not in the order of ids.
            var sqlStatement = string.Format("SELECT * FROM {0} WHERE ID IN ({1})", TablesEnum.Users, string.Join(", ", parameters.Keys));

            return ExecuteList<RalsaZo.Models.Sync.User>(transaction, sqlStatement, parameters);
        }

        private RalsaZo.Models.Sync.User GetUserBy(string column, object value)
        {
            // Only the fixed column names from the public methods above reach this string.
            var sqlStatement = string.Format("SELECT * FROM {0} WHERE {1} = @Value", TablesEnum.Users, column);

            return ExecuteFirst<RalsaZo.Models.Sync.User>(transaction, sqlStatement, new Dictionary<string, object> { { "@Value", value } });
        }
    }
}
