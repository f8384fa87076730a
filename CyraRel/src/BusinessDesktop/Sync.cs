/*
 * Applies a sync payload to the local desktop database. ExecuteSync validates the request and
 * refuses a partial sync when no database file exists. It then prepares the file, recreating it
 * when missing or when the caller forces it, and parses the SyncData JSON. In one transaction it
 * prunes bar tabs and inactive consumptions, unless tables are being rebuilt, and saves the data,
 * returning the affected record count.
 */
using RalsaZo.Models.Sync;
using RalsaZo.Utils;
using CyraRel.DataAccess;
using CyraRel.Models;
using CyraRel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace CyraRel.BusinessDesktop
{
    public class Sync
    {
        private DatabaseConfig databaseConfig;
        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

        public Sync(DatabaseConfig databaseConfig)
        {
            
            this.databaseConfig = databaseConfig;
        }
        public SyncDesktopResponse ExecuteSync(SyncDesktopRequest request, bool? recreateOverrideValue = null)
        {
            var response = new SyncDesktopResponse
            {
                success = true,
                message = "OK"
            };

            // installId, fullInstallationDomain and SyncData are checked in that order, and the
            // first missing one returns BadRequest.
            if (request.installId == 0)
                return new SyncDesktopResponse
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    message = "Parâmetro \"InstallID\" não foi preenchido no Request",
                };

            if (string.IsNullOrEmpty(request.fullInstallationDomain))
                return new SyncDesktopResponse
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    message = "Parâmetro \"fullInstallationDomain\" não foi preenchido no Request",
                };

            if (request.SyncData == null)
                return new SyncDesktopResponse
                {
                    success = false,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    message = "Parâmetro \"SyncData\" não foi preenchido no Request",
                };

            var dbFile = new DatabaseFile(this.databaseConfig);
            var dbFileExists = dbFile.CheckIfDatabaseFileExists();

            // Without a database file only a full sync may go on; this response sets SyncRequired
            // but does not set HttpStatusCode.
            if (!dbFileExists && !request.IsSyncFull)
                    return new SyncDesktopResponse
                    {
                        success = false,
                        SyncRequired = true,
                        message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                    };

            var recreateDatabaseBeforeSync = !dbFileExists;

            // An override wins either way: true rebuilds an existing file, and false skips the
            // rebuild even when the file was missing.
            if (recreateOverrideValue != null)
                recreateDatabaseBeforeSync = recreateOverrideValue.Value;

            // Prepare runs before the JSON is parsed, so a malformed payload still leaves the file
            // prepared or recreated.
            dbFile.Prepare(recreateDatabaseBeforeSync);
            SyncData syncData = null;
            try
            {
                syncData = JsonHelper.Deserialize<SyncData>(request.SyncData);
            }
            catch (Exception e)
            {
                // The parse failure is logged together with the raw payload and rethrown as
                // InvalidOperationException, with the original as inner exception.
                var message = $"Erro no método Sync do Desktop ao converter o json do SyncData recebido do PDV -- {e.Message}";
                Log.WriteError(message, e, System.Reflection.MethodBase.GetCurrentMethod(), request.SyncData);

                throw new InvalidOperationException(message, e);
            }

            // Table structure changes exactly when the database was recreated, and in that case
            // the pruning block is skipped.
            var changeTablesStructure = recreateDatabaseBeforeSync;

            using (var transaction = new DatabaseTransaction(this.databaseConfig))
            {
                if (!changeTablesStructure)
                {
                    //Sempre remove os comandas sem consumo após o sync,
                    //A não ser que seja um sync full com as tabelas sendo recriadas.
                    var barTabsWithConsuptionList = new DataAccess.BarTab(transaction).GetBarTabWithConsumption().Select(x => x.Number).ToList();
                    new DataAccess.BarTab(transaction).DeleteBarTabWithoutConsumption();
                    //Remove os consumos inativos
                    new DataAccess.BarTab(transaction).DeleteInactiveConsumptionItems();
                    new DataAccess.BarTab(transaction).DeleteInactiveConsumptions();
                    // Incoming tabs whose Number is in that list are dropped. Example: local tabs
                    // 5 and 8 have consumption and tabs 5, 6 and 8 arrive, so only tab 6 is passed
                    // on to be saved.
                    if (barTabsWithConsuptionList.Count > 0)
                    {
                        List<RalsaZo.Models.Sync.BarTab> newBarTabList = syncData.BarTabs.Where(x => !barTabsWithConsuptionList.Contains(x.Number)).ToList();
                        syncData.BarTabs = newBarTabList;
                    }
                }

                // SaveSyncData receives the full-sync flag and the structure flag, and its result
                // becomes AffectedRecords before the commit.
                response.AffectedRecords = new DataAccess.Database(transaction).SaveSyncData(syncData, request.IsSyncFull, changeTablesStructure);
                transaction.Commit();
                return response;
            }
        }
    }
}
