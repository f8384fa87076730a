/*
 * One installment of a coupon payment, linked to it by CouponPaymentID, with the payment type both
 * as an ID and as a loaded PaymentType object.
 */
using System;

using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Sale
{
    public class CouponPaymentInstallment
    {
        public int CouponPaymentInstallmentID { get; set; }

        public int CouponPaymentID { get; set; }

        public int OmegaID { get; set; }

        public int PaymentTypeID { get; set; }

        public PaymentType PaymentType { get; set; }

        public DateTime PaymentDate { get; set; }

        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// Typed int rather than bool, unlike CouponPayment.IsCredit, so code copying between the
        /// two must convert.
        /// </summary>
        public int IsCredit { get; set; }

        public decimal TotalCouponValue { get; set; }

        public decimal PaymentValue { get; set; }

        public int InstallmentNumber { get; set; }

        public string Description { get; set; }
    }
}
