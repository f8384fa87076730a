/*
 * Reads bank records through the shared Database helper. Each call builds a fresh Dapper
 * DynamicParameters set and passes the injected logger along. List and Get limit the query to the
 * install's ClientId, while GetByBankNumber sends only the bank number. The class keeps no state
 * besides the install attributes and logger given to its constructor.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;

namespace RalsaZo.DataAccess.Financial
{
    public class BankDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public BankDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<Bank> List(bool hasOpenfinance = false)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("HasOpenfinance", hasOpenfinance);

            // Unlike Get and GetByBankNumber, no CommandType is passed here, so how "BankList" is
            // run depends on what Database.Query does by default.
            return Database.Query<Bank>("BankList", param, logger);
        }

        public Bank Get(int bankID)
        {
            var param = new DynamicParameters();
            param.Add("installID", installAttributes.ClientId);
            param.Add("bankID", bankID);

            return Database.QueryFirstOrDefault<Bank>("BankGet",param, logger, CommandType.StoredProcedure);
        }

        public Bank GetByBankNumber(int bankNumber)
        {
            var param = new DynamicParameters();
            // No installID is added, so this lookup is not limited to the current install.
            param.Add("bankNumber", bankNumber);

            return Database.QueryFirstOrDefault<Bank>("BankGetByBankNumber", param, logger, CommandType.StoredProcedure);
        }
    }
}
