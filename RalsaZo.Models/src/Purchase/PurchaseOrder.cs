/*
 * Carries one purchase order. It has keys for the supplier, addresses, payment, budget, buyer, an
 * optional invoice and a partner transaction, plus the invoice number, series, date and XML text,
 * money totals and a status. It also holds loaded objects such as items, installments, imported
 * invoice data and returns. It holds no logic: totals, balances and received or returned counts
 * are plain settable values, so whatever builds the order must keep them consistent.
 */
using RalsaZo.Models.Common;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Financial;
using RalsaZo.Models.Person;
using System;
using System.Collections.Generic;
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseOrder
    {
        public Int32 PurchaseOrderID { get; set; }
        public Int32 SupplierID { get; set; }
        public Int32 BillingAddressID { get; set; }
        public Int32 DeliveryAddressID { get; set; }
        public Int32 PaymentTypeID { get; set; }
        public Int32 PaymentConditionID { get; set; }
        public int PurchaseBudgetID { get; set; }
        /// <summary>
        /// Nullable, so an absent invoice link is null, while PurchaseBudgetID is a plain int that
        /// reads 0 when unset.
        /// </summary>
        public int? InvoiceID { get; set; }
        public String InvoiceNumber { get; set; }
        public String InvoiceSerie { get; set; }
        public DateTime? InvoiceIssueDate { get; set; }
        public String InvoiceXml { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime? DeliveryDate { get; set; }
        public DateTime? BillingDate { get; set; }
        public DateTime? CancelDate { get; set; }
        public Int64 TsControl { get; set; }
        public Decimal Subtotal { get; set; }
        public Decimal Shipping { get; set; }
        public Decimal Discount { get; set; }
        public Decimal GeneralTaxes { get; set; }
        public Decimal Total { get; set; }
        public Decimal GeneralDiscount { get; set; }
        public Decimal GeneralDiscountPercentage { get; set; }
        public PurchaseOrderStatusEnum Status { get; set; }
        public String Observation { get; set; }
        /// <summary>
        /// Nullable bool, so it has three states: true, false, and null when never set.
        /// </summary>
        public Boolean? IsImported { get; set; }
        //Propriedades Auxilio
        public Supplier Supplier { get; set; }
        public CompanyAddress BillingAddress { get; set; }
        public CompanyAddress DeliveryAddress { get; set; }
        public PaymentType PaymentType { get; set; }
        public PaymentCondition PaymentCondition { get; set; }
        public List<PurchaseOrderItem> Items { get; set; }
        public List<PurchaseOrderInstallment> Installments { get; set; }
        public FinancialManagementAccount ManagementAccount { get; set; }
        public ImportInvoice ImportedXml { get; set; }
        public List<ImportItem> ImportedItems { get; set; }
        public DateTime? ConsignmentDate { get; set; }
        public decimal ItemsToReceive { get; set; }
        /// <summary>
        /// Nullable int, so null when no consigned order is linked, distinct from an ID of 0.
        /// </summary>
        public int? PurchaseOrderConsignedId { get; set; }
        public List<PurchaseReturn> ItemsDevolution { get; set; }
        public Decimal ReturnedItens { get; set; }
        /// <summary>
        /// Nullable, unlike the other money fields, so an unassigned balance is null rather than 0.
        /// </summary>
        public Decimal? OrderBalance { get; set; }

        public Employee Buyer { get; set; }
        public int BuyerID { get; set; }
        /// <summary>
        /// Nullable enum, so the origin can stay unset instead of falling back to the enum's zero
        /// value.
        /// </summary>
        public PurchaseOrigin? PurchaseOrigin { get; set; }
        public int? PartnerTransactionID { get; set; }
    }
}
