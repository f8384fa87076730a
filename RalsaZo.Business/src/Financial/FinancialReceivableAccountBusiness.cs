/*
 * Manages receivable accounts through a FinancialReceivableAccountDataAccess created on each call
 * from the stored install attributes and logger. Delete first asks FinancialEntryDataAccess how
 * many entries use the account and refuses to delete while any exist; the other methods forward
 * directly to the data layer.
 */
using System;
using System.Collections.Generic;
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;

namespace RalsaZo.Business.Financial
{
    public class FinancialReceivableAccountBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialReceivableAccountBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Calls the data layer's List with no arguments and applies no filter of its own.
        /// </summary>
        public List<FinancialReceivableAccount> ListOpenFinanceReceivableAccount()
        {
            var dataAccess = new FinancialReceivableAccountDataAccess(this.installAttributes, this.logger);
            return dataAccess.List();
        }

        public FinancialReceivableAccount Save(FinancialReceivableAccount receivableAccount)
        {
            var dataAccess = new FinancialReceivableAccountDataAccess(this.installAttributes, this.logger);
            if (receivableAccount.ReceivableAccountID == 0)
            {
                dataAccess.Insert(receivableAccount);
            }
            else
            {
                dataAccess.Update(receivableAccount);
            }

            // Returns the instance passed in, after Insert when the ID is 0 or Update otherwise.
            return receivableAccount;
        }

        public FinancialReceivableAccount Get(int receivableAccountID)
        {
            var dataAccess = new FinancialReceivableAccountDataAccess(this.installAttributes, this.logger);
            return dataAccess.Get(receivableAccountID);
        }

        public void Delete(int receivableAccountID)
        {
            var accountDataAccess = new FinancialEntryDataAccess(this.installAttributes, this.logger);
            // The check and the delete are separate calls; a nonzero count, such as 2, throws
            // InvalidOperationException before anything is deleted.
            var accountCount = accountDataAccess.CheckEntryAccount(receivableAccountID);

            if (accountCount != 0)
            {
                throw new InvalidOperationException($"Não é possível excluir a conta pois você possui um pagamento/recebimento associado.");
            }

            var dataAccess = new FinancialReceivableAccountDataAccess(this.installAttributes, this.logger);
            dataAccess.Delete(receivableAccountID);
        }
    }
}
