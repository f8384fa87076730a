/*
 * Tree-shaped cash-flow row: Rows holds child rows of the same type, so rows can nest to any
 * depth, and Values holds its CashFlowValue cells. Several boolean flags, all defaulting to false,
 * mark special rows such as balance lines and headers.
 */
using RalsaZo.Models.Financial;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class CashFlowRow
    {
        [Key]
        public int RowID { get; set; }
        public int EntryID { get; set; }
        public int EventID { get; set; }
        public string Name { get; set; }
        public bool IsCredit { get; set; }
        public bool IsInitialBalance { get; set; } = false;
        public bool IsRevenueHeader { get; set; } = false;
        public bool IsExpenditureHeader { get; set; } = false;
        public bool IsFinalBalance { get; set; } = false;
        public bool IsOperational { get; set; } = false;
        public decimal Balance { get; set; }
        public bool showChilds { get; set; }

        public int FinancialManagementAccountID { get; set; }
        public int DreAccountID { get; set; }
        public string PersonName { get; set; }
        public decimal CashFlowBalance { get; set; }
        /// <summary>
        /// Neither list is initialized here, so both start null until a caller assigns them.
        /// </summary>
        public List<CashFlowValue> Values { get; set; }
        public List<CashFlowRow> Rows { get; set; }
    }
}
