/*
 * Flattens a purchase budget into export columns: the budget ID, the status and supplier each as
 * both ID and text, a total value and two dates.
 */
using System;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseBudgetExport
    {
        //Propriedador PurchaseBudget
        public int PurchaseBudgetID { get; set; }
        //Propriedador PurchaseBudgetStatus
        public int PurchaseBudgetStatusID { get; set; }
        public string PurchaseBudgetStatus { get; set; }
        //Propriedador Supplier
        public int SupplierID { get; set; }
        public string Supplier { get; set; }
        //Propriedador Calculation Total
        public decimal ValueTotal { get; set; }
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// Not nullable, so an unset value reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ValidityDate { get; set; }
    }
}
