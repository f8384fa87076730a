/*
 * Holds one installment of a purchase budget: its budget key, date, two money values, number and
 * count, description, and payment type and condition as both IDs and optional loaded objects.
 */
using RalsaZo.Models.Financial;
using System;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseBudgetInstallment
    {
        public Int32 PurchaseBudgetInstallmentID { get; set; }
        public Int32 PurchaseBudgetID { get; set; }
        public DateTime Date { get; set; }
        public Decimal PurchaseValue { get; set; }
        public Decimal Value { get; set; }
        public Int32 InstallmentNumber { get; set; }
        public Int32 InstallmentCount { get; set; }
        public String Description { get; set; }
        public Int32 PaymentTypeID { get; set; }
        public Int32 PaymentConditionID { get; set; }
        /// <summary>
        /// A 64-bit integer rather than a System.Guid, so it is stored and compared as a plain
        /// number.
        /// </summary>
        public Int64 PaymentGuid { get; set; }
        //Propriedade Auxiliar        
        public PaymentType PaymentType { get; set; }
        public PaymentCondition PaymentCondition { get; set; }
    }
}
