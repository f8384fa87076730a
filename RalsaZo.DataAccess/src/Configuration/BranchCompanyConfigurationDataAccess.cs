/*
 * Reads and changes branch company configuration by calling stored procedures through the static
 * Database helper, passing Dapper parameter bags. Get, ListByMainCompanyID and Deactivate name the
 * Base database explicitly. List uses the overload with no database argument and scopes its query
 * with the install's ClientId. Only Get catches failures.
 */
using System;
using Dapper;
using System.Data;
using System.Collections.Generic;
using DbType = System.Data.DbType;
using RalsaZo.Utils;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Security;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;

namespace RalsaZo.DataAccess.Configuration
{
    public class BranchCompanyConfigurationDataAccess
    {
        /// <summary>
        /// Only List reads this, sending its ClientId as the installID parameter.
        /// </summary>
        readonly InstallAttributes installAttributes;
        readonly ILogger Logger;

        public BranchCompanyConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            Logger = logger;
        }

        public BranchCompanyConfiguration Get(int branchCompanyID)
        {
            try
            {
                var prms = new DynamicParameters();
                prms.Add("branchCompanyID", branchCompanyID);

                return Database.QuerySingleOrDefault<BranchCompanyConfiguration>(Models.Common.DatabaseEnum.Base, "BranchCompanyGet", prms, Logger);
            }
            catch (Exception ex)
            {
                // The wrapper keeps the procedure name in the message and the original exception
                // as InnerException, so callers still see the root cause.
                throw new InvalidOperationException($"Erro na execução da sp \"BranchCompanyGet\" -- {ex.Message}", ex);
            }
        }

        public List<BranchCompanyConfiguration> ListByMainCompanyID(int mainCompanyID)
        {
            var prms = new DynamicParameters();
            prms.Add("mainCompanyID", mainCompanyID);

            return Database.Query<BranchCompanyConfiguration>(Models.Common.DatabaseEnum.Base, "BranchCompanyListByMainCompanyID", prms, Logger);
        }

        /// <summary>
        /// When the caller omits userID, it is sent as 2. The credentialTypeID enum is added to the
        /// parameters as given.
        /// </summary>
        public List<BranchCompanyConfiguration> List(CredentialTypesEnum credentialTypeID, int userID = 2)
        {
            var prms = new DynamicParameters();
            prms.Add("installID", installAttributes.ClientId);
            prms.Add("userID", userID);
            prms.Add("credentialTypeID", credentialTypeID);

            return Database.Query<BranchCompanyConfiguration>("RelatedCompaniesList", prms, Logger);
        }

        public void Deactivate(int mainCompanyID, int branchCompanyID)
        {
            var prms = new DynamicParameters();
            prms.Add("mainCompanyID", mainCompanyID);
            prms.Add("branchCompanyID", branchCompanyID);

            Database.Execute(Models.Common.DatabaseEnum.Base, "BranchCompanyDeactivate", prms, Logger);
        }
    }
}
