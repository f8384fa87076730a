/*
 * Manages the database described by one configuration: it creates or checks the file structure
 * through DataAccess.DatabaseFile.Prepare, and reads a snapshot or a table's structure through
 * DataAccess.Database. Each read opens its own DatabaseTransaction, commits it, and lets the using
 * block dispose it.
 */
namespace CyraRel.BusinessDesktop
{
    public class Database
    {
        private Models.DatabaseConfig databaseConfig;

        public Database(Models.DatabaseConfig databaseConfig)
        {
            this.databaseConfig = databaseConfig;
        }

        public void CreateNewDatabase()
        {
            // Differs from CheckDatabaseStructure only in passing true to Prepare.
            new DataAccess.DatabaseFile(databaseConfig).Prepare(true);
        }

        public string GenerateDatabaseSnapShot()
        {
            string snapShot;
            using (Models.DatabaseTransaction databaseTransaction = new Models.DatabaseTransaction(databaseConfig))
            {
                snapShot = new DataAccess.Database(databaseTransaction).GenerateDatabaseSnapShot();
                // If the snapshot call throws, Commit is skipped and the transaction is only
                // disposed.
                databaseTransaction.Commit();
            }
            return snapShot;
        }

        public void CheckDatabaseStructure()
        {
            new DataAccess.DatabaseFile(databaseConfig).Prepare(false);
        }

        public RalsaZo.Models.Sync.TableStructure GetTableStructure(string tableName)
        {
            RalsaZo.Models.Sync.TableStructure tableStructure;
            using (Models.DatabaseTransaction databaseTransaction = new Models.DatabaseTransaction(databaseConfig))
            {
                tableStructure = new DataAccess.Database(databaseTransaction).GetTableStructure(tableName);
                databaseTransaction.Commit();
            }
            return tableStructure;
        }

    }
}
