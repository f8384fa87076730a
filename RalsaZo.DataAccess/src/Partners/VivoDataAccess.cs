/*
 * Looks up client information for a user within the current install by passing
 * installAttributes.ClientId and the user ID to a stored procedure and mapping the first returned
 * row to ClientInfo.
 */
using Dapper;
using RalsaZo.Models.Common;
using System.Data;

namespace RalsaZo.DataAccess.Partners
{
    public class VivoDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger logger;

        public VivoDataAccess(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Models.Partners.VivoTerra.ClientInfo GetClientInfo(int userId)
        {
            DynamicParameters sqlParams = new DynamicParameters();
            // The install comes from the injected attributes, not from the caller, so the lookup
            // only covers this install.
            sqlParams.Add("installID", installAttributes.ClientId);
            sqlParams.Add("userId", userId);

            return Utils.Database.QueryFirstOrDefault<Models.Partners.VivoTerra.ClientInfo>("VivoGetClientInfo", sqlParams, logger, CommandType.StoredProcedure);
        }
    }
}
