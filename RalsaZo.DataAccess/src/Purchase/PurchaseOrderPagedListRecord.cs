/*
 * Holds one row of a paged purchase order listing. It flattens the order's status, dates and
 * totals together with the supplier's identifying fields, so one result row fills one record.
 */
using System;
using RalsaZo.Models.Person;
using RalsaZo.Models.Purchase;

namespace RalsaZo.DataAccess.Purchase
{
    public class PurchaseOrderPagedListRecord
    {
        public int PurchaseOrderID { get; set; }

        public PurchaseOrderStatusEnum Status { get; set; }

        public DateTime IssueDate { get; set; }

        /// <summary>
        /// IssueDate is required, while the delivery, billing and cancel dates are nullable, as is
        /// OrderBalance below.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }

        public DateTime? BillingDate { get; set; }

        public DateTime? CancelDate { get; set; }

        public int SupplierID { get; set; }

        public string OfficialName { get; set; }
        public PersonEntityTypesEnum PersonEntityType { get; set; }

        public string Cpf { get; set; }

        public string DocumentNumber { get; set; }

        public string Cnpj { get; set; }

        public string Ie { get; set; }

        public decimal Total { get; set; }

        public decimal ItemsToReceive { get; set; }

        public decimal ReturnedItens { get; set; }

        public decimal? OrderBalance { get; set; }
    }
}
