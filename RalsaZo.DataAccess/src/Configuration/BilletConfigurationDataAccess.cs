/*
 * Reads and updates the install's billet settings and lists its billet financial data. Each method
 * makes one stored procedure call scoped by the install's ClientId.
 */
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Configuration
{
    public class BilletConfigurationDataAccess
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BilletConfigurationDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public BilletConfiguration Get()
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);

            return Database.QuerySingleOrDefault<BilletConfiguration>("BilletConfigurationGet", parameters, logger);
        }

        /// <summary>
        /// Transferor and AgreementNumber are converted with ToString before they are sent, so the
        /// procedure receives them as text while the other fields keep their own types. All fields
        /// are written together, so the caller must pass the full configuration and not only the
        /// changed values.
        /// </summary>
        public void Update(BilletConfiguration config)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("useBillet", config.UseBillet);
            parameters.Add("financialAccountID", config.FinancialAccountID);
            parameters.Add("wallet", config.Wallet);
            parameters.Add("transferor", config.Transferor.ToString());
            parameters.Add("agreementNumber", config.AgreementNumber.ToString());
            parameters.Add("instructions", config.Instructions);

            Database.Execute("BilletConfigurationUpdate", parameters, logger, 180);
        }

        /// <summary>
        /// Returns the rows from BilletFinancialDataList for this install as a list.
        /// </summary>
        public List<BilletFinancialData> ListBilletFinancialData()
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);

            return Database.Query<BilletFinancialData>("BilletFinancialDataList", parameters, logger);
        }
    }
}
