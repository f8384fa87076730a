/*
 * Business layer for financial accounts that passes each call to a new FinancialAccountDataAccess
 * built from the stored install attributes and logger, so no data-access object is reused between
 * calls. Saving chooses insert or update from the account ID. Deleting first asks
 * FinancialEntryDataAccess whether any entries use the account. Two listing methods narrow the
 * general List query.
 */
using RalsaZo.DataAccess.Financial;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.Financial
{
    public class FinancialAccountBusiness
    {
        /// <summary>
        /// The install attributes and logger are kept only to build a fresh data-access object in
        /// every method.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialAccountBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>Retorna uma conta por ID.</summary>
        public FinancialAccount Get(int accountID)
        {
            return new FinancialAccountDataAccess(installAttributes, logger).Get(accountID);
        }

        /// <summary>Busca uma conta pelo código do banco e referência.</summary>
        public FinancialAccount GetByBankNumber(int bankNumber, string accountReference)
        {
            return new FinancialAccountDataAccess(installAttributes, logger).GetByBankNumber(bankNumber, accountReference);
        }

        /// <summary>Retorna lista de contas financeiras.</summary>
        public List<FinancialAccount> List(int? accountID = null, PartnersEnum? partnerEnum = null, bool hasOpenFinance = false)
        {
            return new FinancialAccountDataAccess(installAttributes, logger).List(accountID, partnerEnum, hasOpenFinance);
        }

        /// <summary>Retorna lista paginada de contas financeiras.</summary>
        public PagedList<FinancialAccount> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null)
        {
            var dataAccess = new FinancialAccountDataAccess(installAttributes, logger);
            return dataAccess.GetPagedList(page, pageSize, searchTerm);
        }

        /// <summary>Insere ou atualiza uma conta financeira.</summary>
        public FinancialAccount Save(FinancialAccount account)
        {
            // An ID of zero marks a new account, so it is inserted; any other value, negative
            // included, is treated as an existing account and updated. The same instance passed in
            // is returned after the write.
            if (account.AccountID == 0)
            {
                var dataAccess = new FinancialAccountDataAccess(installAttributes, logger);
                dataAccess.Insert(account);
            }
            else
            {
                var dataAccess = new FinancialAccountDataAccess(installAttributes, logger);
                dataAccess.Update(account);
            }

            return account;
        }

        /// <summary>Exclui uma conta financeira.</summary>
        public void Delete(int accountID)
        {
            var entryDataAccess = new FinancialEntryDataAccess(installAttributes, logger);
            // Any nonzero result from CheckEntryAccount blocks deletion with
            // InvalidOperationException, so an account with payments or receipts is not removed
            // here. Only a zero result lets Delete run.
            if (entryDataAccess.CheckEntryAccount(accountID) != 0)
            {
                throw new InvalidOperationException(
                    $"Não é possível excluir a conta pois você possui um pagamento/recebimento associado.");
            }

            var dataAccess = new FinancialAccountDataAccess(installAttributes, logger);
            dataAccess.Delete(accountID);
        }

        /// <summary>Retorna lista de contas financeiras que não são internas.</summary>
        public List<FinancialAccount> ListBankAccounts()
        {
            // Fetches the list with no ID or partner filter and the open-finance flag false, then
            // drops internal accounts in memory rather than in the query.
            var accounts = new FinancialAccountDataAccess(installAttributes, logger).List(null, null, false);
            return accounts.Where(a => !a.IsInternal).ToList();
        }

        public void SetOpenFinanceLink(int accountID, PartnersEnum partnerEnum, string openFinanceLink = null, bool? openFinancePersonType = null)
        {
            new FinancialAccountDataAccess(installAttributes, logger).SetOpenFinanceLink(accountID, partnerEnum, openFinanceLink, openFinancePersonType);
        }

        public List<FinancialAccount> ListOpenFinanceAccounts(bool linked = true)
        {
            // Reuses List with the OpenFinance partner and passes linked as the hasOpenFinance
            // flag, so passing false requests the non-linked case from the data layer.
            return new FinancialAccountDataAccess(installAttributes, logger).List(null, PartnersEnum.OpenFinance, linked);
        }

    }
}
