/*
 * Wraps the receivable-account commands for one installation: each method builds a Dapper
 * DynamicParameters set, adds the installation's ClientId plus its own values, and passes the
 * command name, parameters and logger to the shared Database helper. Get alone reads two result
 * sets, attaching the matching institution account to the receivable account it loads.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.DataAccess.Financial
{
    public class FinancialReceivableAccountDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which every command here sends to scope it to the current
        /// installation.
        /// </summary>
        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        public FinancialReceivableAccountDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public List<FinancialReceivableAccount> List()
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", installAttributes.ClientId);

            return Database.Query<FinancialReceivableAccount>("ReceivableAccountList", p, logger);
        }

        public FinancialReceivableAccount Get(int receivableAccountID)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", installAttributes.ClientId);
            p.Add("ReceivableAccountID", receivableAccountID);

            // The command yields two result sets: the first is read as receivable accounts, the
            // second as institution receivable accounts.
            var result = Database.QueryMultiple<FinancialReceivableAccount, InstitutionReceivableAccount>("ReceivableAccountGet", p, logger, 180);

            // Only the first row of each set is used; when the first set is empty the method
            // returns null and the second set is ignored.
            var receivableAccount = result.Result1.FirstOrDefault();
            if (receivableAccount != null)
                receivableAccount.InstitutionReceivableAccount = result.Result2.FirstOrDefault();

            return receivableAccount;
        }

        /// <summary>
        /// Sends no ReceivableAccountID or Active value and returns nothing, so the caller does not
        /// learn the new row's ID from this call.
        /// </summary>
        public void Insert(FinancialReceivableAccount receivableAccount)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", installAttributes.ClientId);
            p.Add("ReceivableAccountName", receivableAccount.ReceivableAccountName);
            p.Add("InstitutionAccountID", receivableAccount.InstitutionAccountID);
            p.Add("OpenFinanceLink", receivableAccount.OpenFinanceLink);
            p.Add("PartnerID", receivableAccount.PartnerID);
            p.Add("PartnerReceivableAccountID", receivableAccount.PartnerReceivableAccountID);

            Database.Execute("ReceivableAccountInsert", p, logger, 180);
        }

        /// <summary>
        /// Unlike Insert, also sends ReceivableAccountID to pick the row and Active to change its
        /// state.
        /// </summary>
        public void Update(FinancialReceivableAccount receivableAccount)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("InstallID", installAttributes.ClientId);
            p.Add("ReceivableAccountID", receivableAccount.ReceivableAccountID);
            p.Add("ReceivableAccountName", receivableAccount.ReceivableAccountName);
            p.Add("InstitutionAccountID", receivableAccount.InstitutionAccountID);
            p.Add("OpenFinanceLink", receivableAccount.OpenFinanceLink);
            p.Add("PartnerID", receivableAccount.PartnerID);
            p.Add("Active", receivableAccount.Active);
            p.Add("PartnerReceivableAccountID", receivableAccount.PartnerReceivableAccountID);

            Database.Execute("ReceivableAccountUpdate", p, logger, 180);
        }

        public void Delete(int receivableAccountID)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("installID", installAttributes.ClientId);
            p.Add("ReceivableAccountID", receivableAccountID);

            Database.Execute("ReceivableAccountDelete", p, logger, 180);
        }
    }
}
