/*
 * Reads every page permission row for the current install. The PagePermissionList command gets the
 * install's ClientId as its only parameter, installID, and each returned row is mapped to a
 * PagePermission.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Security;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Security
{
    public class PagePermissionDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public PagePermissionDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

         /// <summary>
         /// Returns the list from Database.Query without filtering or reordering it.
         /// </summary>
         public List<PagePermission> List()
        {
            DynamicParameters prms = new DynamicParameters();
            prms.Add("installID", installAttributes.ClientId);

            return Database.Query<PagePermission>("PagePermissionList", prms, logger);
        }
    }
}
