/*
 * Defines two plain data classes, each holding one row of a paged list: one for sale budgets and
 * one for sale orders. Each row combines the record's own status, dates and total with the
 * client's name, entity type and identity fields. Neither class has logic; callers set and read
 * the properties directly.
 */
using System;
using System.Collections.Generic;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Sale;

namespace RalsaZo.DataAccess.Sale
{
    public class SaleBudgetPagedListRecord
    {
        public int SaleBudgetID { get; set; }
        public SaleBudgetStatusEnum Status { get; set; }
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// IssueDate cannot be null, while the four nullable dates after it may be null on any row.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }
        public DateTime? OrderingDate { get; set; }
        public DateTime? CancelDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public int ClientID { get; set; }
        public string OfficialName { get; set; }
        /// <summary>
        /// Fully qualified because the Person models namespace is not among the usings.
        /// </summary>
        public RalsaZo.Models.Person.PersonEntityTypesEnum PersonEntityType { get; set; }
        public string Cpf { get; set; }
        public string DocumentNumber { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public decimal Total { get; set; }
    }

    public class SaleOrderPagedListRecord
    {
        public int SaleOrderID { get; set; }
        public SaleOrderStatusEnum Status { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public DateTime? BillingDate { get; set; }
        public DateTime? CancelDate { get; set; }
        public int ClientID { get; set; }
        public string OfficialName { get; set; }
        public RalsaZo.Models.Person.PersonEntityTypesEnum PersonEntityType { get; set; }
        public string Cpf { get; set; }
        public string DocumentNumber { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public decimal Total { get; set; }
        public decimal ItemsToDelivery { get; set; }
        public decimal ReturnedItens { get; set; }
        /// <summary>
        /// Unlike Total, OrderBalance may be null, so a row can have no balance value at all.
        /// </summary>
        public decimal? OrderBalance { get; set; }
        /// <summary>
        /// These four flags are false unless a caller sets them.
        /// </summary>
        public bool InNfe { get; set; }
        public bool InNfce { get; set; }
        public bool InCfe { get; set; }
        public bool InNFse { get; set; }
        public int Origin { get; set; }
        public DateTime? ConsignmentDate { get; set; }
        public int? PickingOrderId { get; set; }
        /// <summary>
        /// DeliveryStatus and FinancialStatus use their own enums, separate from Status, so one row
        /// carries three status values.
        /// </summary>
        public SaleOrderStatusDeliveryEnum DeliveryStatus { get; set; }
        public SaleOrderStatusFinancialEnum FinancialStatus { get; set; }
        /// <summary>
        /// InvoiceList is null until a caller assigns it, so code reading it must check for null
        /// before iterating.
        /// </summary>
        public List<Invoice> InvoiceList { get; set; }
        public string DeliveryAddressLabelHtml { get; set; }
        public int PartnerMarketplaceID { get; set; }
        public string PartnerMarketplaceOrigin { get; set; }
    }
}
