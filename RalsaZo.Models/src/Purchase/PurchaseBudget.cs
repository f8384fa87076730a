/*
 * Carries one purchase budget. It has numeric keys for the supplier, addresses, payment type and
 * condition and buyer, each paired with an optional loaded object for the same record, plus dates,
 * money totals, a status and child item and installment lists. The class holds no logic, so an ID
 * and its matching object stay in step only if the caller sets both.
 */
using RalsaZo.Models.Financial;
using RalsaZo.Models.Person;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseBudget
    {
        public Int32 PurchaseBudgetID { get; set; }
        public Int32 SupplierID { get; set; }
        public Int32 BillingAddressID { get; set; }
        public Int32 DeliveryAddressID { get; set; }
        public Int32 PaymentTypeID { get; set; }
        public Int32 PaymentConditionID { get; set; }
        public DateTime IssueDate { get; set; }
        /// <summary>
        /// Null when no delivery date is set; IssueDate is not nullable, so it reads as
        /// DateTime.MinValue when never assigned.
        /// </summary>
        public DateTime? DeliveryDate { get; set; }
        public DateTime? OrderingDate { get; set; }
        public DateTime? CancelDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public Decimal Subtotal { get; set; }
        public Decimal Shipping { get; set; }
        public Decimal Discount { get; set; }
        public Decimal GeneralTaxes { get; set; }
        public Decimal Total { get; set; }
        public Decimal GeneralDiscount { get; set; }
        public Decimal GeneralDiscountPercentage { get; set; }
        public PurchaseBudgetStatusEnum Status { get; set; }
        public String Observation { get; set; }
        //Propriedades Auxilio
        public Supplier Supplier { get; set; }
        public CompanyAddress BillingAddress { get; set; }
        public CompanyAddress DeliveryAddress { get; set; }
        public PaymentType PaymentType { get; set; }
        public PaymentCondition PaymentCondition { get; set; }
        /// <summary>
        /// Both lists stay null until assigned, so callers must handle null as well as empty.
        /// </summary>
        public List<PurchaseBudgetItem> Items { get; set; }
        public List<PurchaseBudgetInstallment> Installments { get; set; }

        /// <summary>
        /// Plain int, so it reads 0 when not set.
        /// </summary>
        public int PurchaseOrderID { get; set; }

        public Employee Buyer { get; set; }
        public int BuyerID { get; set; }
    }
}
