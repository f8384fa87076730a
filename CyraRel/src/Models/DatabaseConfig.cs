/*
 * Names an installation's SQLite file and builds its connection string from the installId of a
 * request.
 */
using System;
using System.IO;

namespace CyraRel.Models
{
    /// <summary>
    /// Arquivo SQLite local de uma instalação (pasta Database\{installId} junto do executável)
    /// </summary>
    public class DatabaseConfig
    {
        public string FilePath { get; private set; }

        public string ConnectionString { get; private set; }

        /// <summary>
        /// The path is BaseDirectory\Database\{installId}\SQLITE_FILE_NAME. For example, installId
        /// 42 gives ...\Database\42\ followed by the configured file name. This method only names
        /// the file and folder; it does not create them.
        /// </summary>
        public static DatabaseConfig CreateFromBaseRequest(BaseRequest request)
        {
            var appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", request.installId.ToString(), appGlobalConfiguration.SQLITE_FILE_NAME);

            // The setters are private, so only this factory fills the properties. The connection
            // string selects SQLite version 3 and adds the configured password.
            return new DatabaseConfig
            {
                FilePath = filePath,
                ConnectionString = $"Data Source={filePath};Version=3;Password={appGlobalConfiguration.SQLITE_PASSWORD};"
            };
        }
    }
}
