/*
 * Runs one raw SQL statement in its own transaction and returns the count from
 * Database.ExecuteNonQuery, reaching the commit only when that call does not throw.
 */
namespace CyraRel.BusinessDesktop
{
    using CyraRel.DataAccess;
    using CyraRel.Models;

    public class Test
    {
        private DatabaseConfig databaseConfig;

        public Test(DatabaseConfig databaseConfig)
        {
            this.databaseConfig = databaseConfig;
        }

        public int ExecuteNonQuery(string sql)
        {
            using (var transaction = new DatabaseTransaction(databaseConfig))
            {
                var result = new DataAccess.Database(transaction).ExecuteNonQuery(transaction, sql);
                transaction.Commit();
                return result;
            }
        }
    }
}
