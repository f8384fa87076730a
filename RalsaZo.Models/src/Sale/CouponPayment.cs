/*
 * One payment of a coupon, tied to it by CouponID and to a payment type and condition by ID only,
 * with dates, an installment count and a raw TEFData string.
 */
using System;

namespace RalsaZo.Models.Sale
{

    public class CouponPayment
    {
        public int CouponPaymentID { get; set; }

        public int CouponID { get; set; }

        public int OmegaID { get; set; }

        public int PaymentTypeID { get; set; }

        public int PaymentConditionID { get; set; }

        public DateTime PaymentDate { get; set; }

        public DateTime ReceivedDate { get; set; }

        public string Description { get; set; }

        public int InstallmentCount { get; set; }

        /// <summary>
        /// A bool here, while CouponPaymentInstallment stores its IsCredit as an int.
        /// </summary>
        public bool IsCredit { get; set; }

        public string TEFData { get; set; }
    }
}
