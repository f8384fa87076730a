/*
 * Holds one payment toward a coupon: its payment type and condition, values and date,
 * installments, and TEF data kept both as a raw string and as a TEFTransaction object.
 */
using RalsaZo.Models.Financial;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Pos
{
    public class CouponPayment
    {
        public int CouponPaymentID { get; set; }
        public string OfflineID { get; set; }
        public int CouponID { get; set; }
        public int PaymentTypeID { get; set; }
        public int PaymentConditionID { get; set; }
        public string Description { get; set; }
        public int InstallmentCount { get; set; }
        public decimal TotalCouponValue { get; set; }
        public decimal PaymentValue { get; set; }
        public DateTime DatePayment { get; set; }
        /// <summary>
        /// IsCredit is an int, not a bool, matching CouponInstallment.IsCredit.
        /// </summary>
        public int IsCredit { get; set; }
        public string TEFData { get; set; }
        public TEFTransaction TEFTransaction { get; set; }
        public int NSU { get; set; }
        public PaymentType PaymentType { get; set; }
        public PaymentCondition PaymentCondition { get; set; }
        /// <summary>
        /// Installments has no initializer, so it is null until assigned.
        /// </summary>
        public List<CouponInstallment> Installments { get; set; }
        public string TransactionCpfCnpj { get; set; }
        public string PaymentExternalCode { get; set; }
        /// <summary>
        /// IsTEF is set on its own, and the class does not derive it from TEFData or
        /// TEFTransaction.
        /// </summary>
        public bool IsTEF { get; set; }
    }
}
