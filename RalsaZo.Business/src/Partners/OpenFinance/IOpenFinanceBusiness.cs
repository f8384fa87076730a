/*
 * Declares the internal Open Finance contract: authentication, saving user configuration, managing
 * financial accounts, listing transactions by account and optional date range, and loading an
 * account's data as an OfxFile.
 */
using RalsaZo.Models.Financial;
using RalsaZo.Models.Partners.Pluggy;
using System;
using System.Collections.Generic;

namespace RalsaZo.Business.Partners.OpenFinance
{
    interface IOpenFinanceBusiness
    {
        string Auth();
        void UserConfigurationSave(string userConfiguration);
        FinancialAccount AccountSave(FinancialAccount account);
        FinancialAccount AccountGet();
        List<FinancialAccount> AccountList();
        List<Transaction> TransactionList(string openFinanceAccountID, DateTime? dateFrom, DateTime? dateTo);
        OfxFile LoadOpenFinance(int accountID, string openFinanceLink, DateTime? dateFrom = null, DateTime? dateTo = null);
    }
}
