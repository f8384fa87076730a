/*
 * Lists DRE accounts for the current install through DREAccountGetSimpleList, narrowed by an
 * optional credit flag and an optional account id. Each optional argument is sent only when it is
 * not null.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Financial
{
    public class DreAccountDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public DreAccountDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<FinancialDreAccount> List(bool? isCredit, int? managementAccountID = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);

            if (isCredit != null)
            {
                // The flag goes out as 1 for true and -1 for false; with null, no IsCredit
                // parameter is sent at all.
                parameters.Add("IsCredit", isCredit.Value ? 1 : -1);
            }

            if (managementAccountID != null)
            {
                // The managementAccountID argument is sent under the DREAccountID parameter name.
                parameters.Add("DREAccountID", managementAccountID);
            }

            return Database.Query<FinancialDreAccount>("DREAccountGetSimpleList", parameters, logger);
        }
    }
}
