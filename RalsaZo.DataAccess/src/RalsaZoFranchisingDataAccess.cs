/*
 * Finds the franchising main company ID of the current install in the FranchisingExtranet_RO
 * database, keyed by installAttributes.ClientId. A zero result and any exception both come back as
 * null.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System;

namespace RalsaZo.DataAccess
{
    public class RalsaZoFranchisingDataAccess
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public RalsaZoFranchisingDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public int? GetFranchisingMainCompanyID()
        {
            // The catch turns every exception into null, including connection and command
            // failures. Callers therefore cannot tell a failure apart from having no main company.
            try
            {
                var dynamicParameters = new DynamicParameters();
                dynamicParameters.Add("installID", installAttributes.ClientId);
                int id = Database.ExecuteScalar(DatabaseEnum.FranchisingExtranet_RO, "FranchisingMainCompanyIDGet", dynamicParameters, logger, 180);
                // For example, a scalar of 0 returns null, while 42 returns 42.
                return id == 0 ? null : id;
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
