/*
 * Gathers a cash-flow view for a date range: a starting balance, day and month columns and rows,
 * the records behind them, and the accounts, DRE accounts and past events it refers to.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Financial
{
    public class CashFlow
    {
        #region Propriedades

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public decimal InitialBalance { get; set; }

        public List<CashFlowColumn> DayColumns { get; set; }

        public List<CashFlowColumn> MonthColumns { get; set; }

        public List<CashFlowRow> DayRows { get; set; }

        public List<CashFlowRow> MonthRows { get; set; }

        public List<CashFlowRecord> Records { get; set; }

        public List<FinancialManagementAccount> Accounts { get; set; }

        public List<FinancialDreAccount> DREs { get; set; }

        public FinancialPastEvents PastEvents { get; set; }

        #endregion

        #region Construtor

        /// <summary>
        /// Only InitialBalance and the four day/month column and row lists are set, so Records,
        /// Accounts, DREs and PastEvents stay null until assigned; callers adding to those lists
        /// must create them first.
        /// </summary>
        public CashFlow()
        {
            this.InitialBalance = decimal.Zero;
            this.DayColumns = new List<CashFlowColumn>();
            this.MonthColumns = new List<CashFlowColumn>();
            this.DayRows = new List<CashFlowRow>();
            this.MonthRows = new List<CashFlowRow>();
        }

        #endregion
    }
}
