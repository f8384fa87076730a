using System;
using System.Data.SQLite;

namespace CyraRel.Models
{
    /// <summary>
    /// Conexão aberta com o arquivo SQLite e sua transação; sem Commit, o Dispose desfaz as alterações
    /// </summary>
    public class DatabaseTransaction : IDisposable
    {
        private SQLiteConnection connection;
        private SQLiteTransaction transaction;

        public DatabaseTransaction(DatabaseConfig databaseConfig)
        {
            connection = new SQLiteConnection(databaseConfig.ConnectionString);
            connection.Open();
            transaction = connection.BeginTransaction();
        }

        public SQLiteTransaction GetSqLiteTransaction()
        {
            return transaction;
        }

        public void Commit()
        {
            transaction.Commit();
        }

        public void Dispose()
        {
            transaction.Dispose();
            connection.Dispose();
        }
    }
}
