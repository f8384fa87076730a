/*
 * Lists institution receivable accounts, the same record type
 * FinancialReceivableAccountDataAccess.Get attaches to a receivable account.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Financial
{
    public class InstitutionReceivableAccountDataAccess
    {
        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        public InstitutionReceivableAccountDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<InstitutionReceivableAccount> List()
        {
            // The parameter set is left empty, so unlike the other calls here no installation
            // ClientId is sent with InstitutionReceivableAccountList.
            DynamicParameters p = new DynamicParameters();

            return Database.Query<InstitutionReceivableAccount>("InstitutionReceivableAccountList", p, logger);
        }
    }
}
