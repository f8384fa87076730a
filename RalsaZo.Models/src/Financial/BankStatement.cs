/*
 * Holds one bank statement as a header of account, period and balances, plus the list of entries
 * that belong to it.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Financial
{
    public class BankStatement
    {
        #region Constructors

        /// <summary>
        /// The constructor sets nothing, so Entries stays null and the numeric fields stay zero
        /// until a caller assigns them.
        /// </summary>
        public BankStatement()
        {

        }

        #endregion

        #region Properties

        public FinancialDataSourceEnum Source { get; set; }

        /// <summary>
        /// An int here, not the Bank type, so no bank details come with the statement.
        /// </summary>
        public int Bank { get; set; }

        public string Agency { get; set; }

        public string Account { get; set; }

        public int AccountID { get; set; }

        /// <summary>
        /// Start, end and balance-update dates are strings, so this class applies no date format or
        /// ordering check.
        /// </summary>
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public decimal Balance { get; set; }

        public decimal CurrentBalance { get; set; }

        public string CurrentBalanceUpdate { get; set; }

        public virtual List<BankStatementEntry> Entries { get; set; }

        #endregion
    }
}
