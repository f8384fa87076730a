/*
 * Holds one installment of a purchase order as plain settable properties with no logic;
 * PurchaseOrderID ties it to its order, and the PaymentType and PaymentCondition objects sit
 * beside their matching ID fields so a caller can keep either the key or the loaded object.
 */
using RalsaZo.Models.Financial;
using System;

namespace RalsaZo.Models.Purchase
{
    /// <summary>
    /// One order installment. Balance is the amount still open on Value.
    /// </summary>
    public class PurchaseOrderInstallment
    {
        public Int32 PurchaseOrderInstallmentID { get; set; }
        public Int32 PurchaseOrderID { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// LastPaymentDate is nullable, unlike Date, so an installment can exist with no last
        /// payment date set.
        /// </summary>
        public DateTime? LastPaymentDate { get; set; }
        public Decimal PurchaseValue { get; set; }
        public Decimal Value { get; set; }
        public Int32 InstallmentNumber { get; set; }
        public Int32 InstallmentCount { get; set; }
        public String Description { get; set; }
        public Decimal Balance { get; set; }
        public Int32 EventID { get; set; }
        public Int32 PaymentTypeID { get; set; }
        public Int32 PaymentConditionID { get; set; }
        public Int64 PaymentGuid { get; set; }
        public Int32  ManagementAccountID { get; set; }
        //Propriedade Auxiliar        
        public PaymentType PaymentType { get; set; }
        public PaymentCondition PaymentCondition { get; set; }
    }
}
