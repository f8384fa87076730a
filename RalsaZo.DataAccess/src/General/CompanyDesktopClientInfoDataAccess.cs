/*
 * Reads the desktop client record of the current install. Get passes InstallAttributes.ClientId as
 * installID to the stored procedure CompanyDesktopClientInfoGet through the shared Database
 * helper.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.CyraRel;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.General
{
    /// <summary>
    /// The desktop client (CyraRel) record of the current installation.
    /// </summary>
    public class CompanyDesktopClientInfoDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public CompanyDesktopClientInfoDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public CompanyDesktopClientInfo Get()
        {
            var parameters = new DynamicParameters();
            // The install is always the one these attributes hold, so callers cannot ask for
            // another install's record.
            parameters.Add("installID", installAttributes.ClientId);

            return Database.QuerySingleOrDefault<CompanyDesktopClientInfo>("CompanyDesktopClientInfoGet", parameters, logger);
        }
    }
}
