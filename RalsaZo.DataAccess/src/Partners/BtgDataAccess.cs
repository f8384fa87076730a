/*
 * Calls stored procedures that register an installation's CNPJ, set it active, and look up an
 * installation id from a CNPJ. The insert and update read the installation id held since
 * construction. The two lookups use only the CNPJ they are given and return one integer from the
 * first column of the result.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System;

namespace RalsaZo.DataAccess.Partners
{
    public class BtgDataAccess
    {
        /// <summary>
        /// Installation details.
        /// </summary>
        private readonly InstallAttributes installAttributes;

        /// <summary>
        /// ERP logger.
        /// </summary>
        private readonly ILogger logger;

        public BtgDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public void BtgInstallInsertData(string cnpj)
        {
            // Prepare paramenters.
            var parameter = new DynamicParameters();

            parameter.Add("InstallID", installAttributes.ClientId);
            parameter.Add("Cnpj", cnpj);
            // Stamps the local server time, not UTC, when the row is registered.
            parameter.Add("Date", DateTime.Now);

            // Any scalar the procedure returns is discarded.
            Database.ExecuteScalar("BtgInstallInsertData", parameter, logger);
        }

        public void BtgInstallUpdateData()
        {
            // Prepare paramenters.
            var parameter = new DynamicParameters();

            parameter.Add("InstallID", installAttributes.ClientId);
            // Always sends true, so this method can only activate, never deactivate.
            parameter.Add("IsActive", true);

            Database.ExecuteScalar("BtgInstallUpdateData", parameter, logger);
        }

        /// <summary>
        /// Same parameter and result shape as BtgGetInstallFromCnpj; only the procedure called
        /// differs.
        /// </summary>
        public int BtgGetActiveInstallFromCnpj(string cnpj)
        {
            var parameter = new DynamicParameters();
            parameter.Add("cnpj", cnpj);

            // Get data from the store procedure.
            return Database.ExecuteScalar<int>("BtgGetActiveInstallFromCnpj", parameter, logger);
        }

        public int BtgGetInstallFromCnpj(string cnpj)
        {
            var parameter = new DynamicParameters();
            parameter.Add("cnpj", cnpj);

            // Get data from the store procedure.
            return Database.ExecuteScalar<int>("BtgGetInstallFromCnpj", parameter, logger);
        }
    }
}
