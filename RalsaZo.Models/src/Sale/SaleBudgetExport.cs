/*
 * Flat budget row with the status as both ID and text, client ID and name, total, issue and
 * validity dates, and a permission flag.
 */
using System;

namespace RalsaZo.Models.Sale
{
    /// <summary>
    /// Models de orçamento para exportar para CSV.
    /// </summary>
    public class SaleBudgetExport
    {
        public int SaleBudgetID { get; set; }

        public int SaleBudgetStatusID { get; set; }

        public string SaleBudgetStatus { get; set; }

        public int ClientID { get; set; }

        public string Client { get; set; }

        public decimal ValueTotal { get; set; }

        public DateTime IssueDate { get; set; }

        public DateTime ValidityDate { get; set; }

        /// <summary>
        /// The permission flag sits on each row, so it repeats for every budget exported.
        /// </summary>
        public bool HasViewAllSalesPermission { get; set; }
    }
    
}
