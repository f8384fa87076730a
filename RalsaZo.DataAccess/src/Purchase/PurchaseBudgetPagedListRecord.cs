/*
 * Holds one flat row of a paged purchase budget list, joining the budget's status, dates and total
 * with its supplier's identifying fields in plain settable properties.
 */
using System;
using RalsaZo.Models.Purchase;
using RalsaZo.Models.Person;

namespace RalsaZo.DataAccess.Purchase
{
    public class PurchaseBudgetPagedListRecord
    {
        public int PurchaseBudgetID { get; set; }
        public PurchaseBudgetStatusEnum Status { get; set; }
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// Unlike IssueDate, this date and the three after it are nullable, so a row can leave any
        /// of them unset.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }
        public DateTime? OrderingDate { get; set; }
        public DateTime? CancelDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int SupplierID { get; set; }
        public string OfficialName { get; set; }
        public PersonEntityTypesEnum PersonEntityType { get; set; }
        public string Cpf { get; set; }
        public string DocumentNumber { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public decimal Total { get; set; }
    }
}
