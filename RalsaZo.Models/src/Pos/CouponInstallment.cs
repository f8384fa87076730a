/*
 * Holds one installment of a coupon payment. CouponPaymentID matches the key of CouponPayment, and
 * CouponPayment.Installments is a list of this type.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class CouponInstallment
    {
        public int CouponInstallmentID { get; set; }
        public string OfflineID { get; set; }
        public int CouponPaymentID { get; set; }
        public DateTime ExpireDate { get; set; }
        public DateTime UpdateDate { get; set; }
        public DateTime ReceivedDate { get; set; }
        public decimal Value { get; set; }
        public int Number { get; set; }
        public string Description { get; set; }
        public decimal TotalPaymentValue { get; set; }
        public decimal Balance { get; set; }
        public int EventID { get; set; }
        /// <summary>
        /// IsCredit is an int, as in CouponPayment, not a bool, so any integer value can be stored.
        /// </summary>
        public int IsCredit { get; set; }
    }
}
