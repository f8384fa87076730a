/*
 * Loads a cash flow view for one account and date range by reading five result sets from
 * CashFlowGet and assembling them into a CashFlow object.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using System;
using System.Linq;

namespace RalsaZo.DataAccess.Financial
{
    public class FinancialCashFlowDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public FinancialCashFlowDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public CashFlow Get(DateTime dateFrom, DateTime dateTo, int accountID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("dateFrom", dateFrom);
            parameters.Add("dateTo", dateTo);
            parameters.Add("AccountID", accountID);

            // The generic arguments fix the order of the sets: opening balance, flow records,
            // management accounts, DRE accounts, past events.
            var result = Database.QueryMultiple<decimal, CashFlowRecord, FinancialManagementAccount, FinancialDreAccount, FinancialPastEvents>("CashFlowGet", parameters, logger);

            var cashFlow = new CashFlow();
            // FirstOrDefault gives an InitialBalance of 0 when the balance set is empty, and null
            // PastEvents when its set is empty.
            cashFlow.InitialBalance = result.Result1.FirstOrDefault();
            // The dates are copied from the arguments, not read from the query.
            cashFlow.DateFrom = dateFrom;
            cashFlow.DateTo = dateTo;
            cashFlow.Records = result.Result2;
            cashFlow.Accounts = result.Result3;
            cashFlow.DREs = result.Result4;
            cashFlow.PastEvents = result.Result5.FirstOrDefault();
            return cashFlow;
        }
    }
}
