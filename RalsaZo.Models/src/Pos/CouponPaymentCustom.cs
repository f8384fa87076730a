/*
 * Holds one installment row of a coupon payment keyed by CouponPaymentID, with descriptions, due
 * date, value and balance. It has no behaviour.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class CouponPaymentCustom
    {
        public int CouponPaymentID { get; set; }
        public string InstallmentDescription { get; set; }
        public DateTime ExpireDate { get; set; }
        public string DescriptionPayment { get; set; }
        public decimal Value { get; set; }
        public decimal Balance { get; set; }
        public int InCD { get; set; }
    }
}
