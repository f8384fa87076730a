/*
 * Reads the application configuration through the app_all_sp_Application_Configuration_list
 * procedure.
 */
using System.Data.SqlClient;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess
{
    public class ApplicationDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ApplicationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public ApplicationConfiguration Get()
        {
            // Passes no parameters, so the result does not depend on the install, and
            // Database.QuerySingleOrDefault maps the row to ApplicationConfiguration.
            return Database.QuerySingleOrDefault<ApplicationConfiguration>("app_all_sp_Application_Configuration_list", null, logger);
        }
    }
}
