/*
 * Manages the SQLite file named by a DatabaseConfig. Prepare optionally deletes the file, creates
 * it when absent, then runs Database.CheckDatabaseStructure in one transaction and commits. Commit
 * is reached only if the whole check finishes. New files get the password from the global
 * configuration read when this object is built.
 */
using CyraRel.Models;
using System;
using System.Data.SQLite;
using System.IO;

namespace CyraRel.DataAccess
{
    class DatabaseFile
    {
        #region PROPERTIES

        DatabaseConfig databaseConfig;
        AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

        #endregion

        #region CONSTRUCTORS

        public DatabaseFile(DatabaseConfig config)
        {
            this.databaseConfig = config;
        }

        #endregion

        #region PUBLIC METHODS
        public void Prepare(bool recreate = false)
        {
            if (recreate)
                DeleteDatabaseFile();

            if (!CheckIfDatabaseFileExists())
                CreateDatabaseFile();

            using (var transaction = new DatabaseTransaction(this.databaseConfig))
            {
                new Database(transaction).CheckDatabaseStructure();

                transaction.Commit();
            }
        }

        public bool CheckIfDatabaseFileExists()
        {
            var databaseFilePath = this.databaseConfig.FilePath;

            return File.Exists(databaseFilePath);
        }

        public void DeleteDatabaseFile()
        {
            var databaseFilePath = this.databaseConfig.FilePath;

            if (File.Exists(databaseFilePath))
            {
                // Forcing a collection and waiting for finalizers lets SQLite objects dropped
                // without Dispose release the file before the delete.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                File.Delete(databaseFilePath);
            }
        }

        public void CreateDatabaseFile()
        {
            var databaseFilePath = this.databaseConfig.FilePath;

            var databaseFileInfo = new FileInfo(databaseFilePath);
            // Creates the parent folder first so that creating the file has somewhere to go.
            if (!databaseFileInfo.Directory.Exists)
                databaseFileInfo.Directory.Create();

            SQLiteConnection.CreateFile(databaseFilePath);

            using (var sqliteConnection = new SQLiteConnection(this.databaseConfig.ConnectionString))
            {
                sqliteConnection.Open();

                // The new empty file is opened once through the configured connection string only
                // to apply this password.
                sqliteConnection.ChangePassword(this.appGlobalConfiguration.SQLITE_PASSWORD);

                sqliteConnection.Close();
            }
        }
        #endregion
    }
}
