/*
 * Gives sale installments, invoice payments, coupon payments and work-order installments one
 * shared payment shape through explicit casts, so callers can handle them alike. Each cast copies
 * an id, the owning record's id and the amount. Payment type and date are copied only where the
 * source has them. No cast fills the card and TEF fields at the end.
 */
namespace RalsaZo.Models.ZenvoVo
{
    using System;

    /// <summary>
    /// Common payment shape. Only the coupon cast sets CreditDebitMultiplier; the other casts leave
    /// it null.
    /// </summary>
    public class OrderPayment
    {

        public long OrderPaymentID { get; set; }
        /// <summary>
        /// Holds the owning record's id, which is the sale order, invoice, coupon or work order
        /// depending on which cast built it.
        /// </summary>
        public long OrderID { get; set; }
        public DateTime PaymentDate { get; set; }
        public double Value { get; set; }
        public int PaymentTypeID { get; set; }
        public string PaymentTypeName { get; set; }
        /// <summary>
        /// Example: a coupon payment of 50 with IsCredit 0 gives Value 50 and multiplier -1.
        /// </summary>
        public int? CreditDebitMultiplier { get; set; }

        /// <summary>
        /// No payment type is set, so PaymentTypeID stays 0 and PaymentTypeName stays null.
        /// </summary>
        public static explicit operator OrderPayment(RalsaZo.Models.Sale.SaleOrderInstallment payment)
        {
            return new OrderPayment()
            {
                OrderPaymentID = payment.SaleOrderInstallmentID,
                OrderID = payment.SaleOrderID,
                PaymentDate = payment.Date,
                Value = (double)payment.Value
            };
        }

        /// <summary>
        /// PaymentDate is not copied and stays DateTime.MinValue.
        /// </summary>
        public static explicit operator OrderPayment(RalsaZo.Models.Fiscal.InvoicePayment payment)
        {
            return new OrderPayment()
            {
                OrderPaymentID = payment.InvoicePaymentID,
                OrderID = payment.InvoiceID,
                Value = payment.Value,
                PaymentTypeID = payment.PaymentTypeID,
                PaymentTypeName = payment.Name,
            };
        }

        /// <summary>
        /// CouponID goes into OrderID, so for coupons OrderID is the coupon's id.
        /// </summary>
        public static explicit operator OrderPayment(RalsaZo.Models.Pos.CouponPayment payment)
        {
            OrderPayment paymentInfo = new OrderPayment()
            {
                OrderPaymentID = payment.CouponPaymentID,
                OrderID = payment.CouponID,
                PaymentDate = payment.DatePayment,
                Value = (double)payment.PaymentValue,
                PaymentTypeID = payment.PaymentTypeID
            };
            // PaymentTypeID is copied either way, so when PaymentType is null the id is set but
            // PaymentTypeName stays null.
            if (payment.PaymentType != null)
            {
                paymentInfo.PaymentTypeName = payment.PaymentType.Name;
            }
            // Only IsCredit == 1 counts as credit; 0 or any other value gives -1.
            paymentInfo.CreditDebitMultiplier = payment.IsCredit == 1 ? 1 : -1;
            return paymentInfo;
        }

        /// <summary>
        /// Copies the same fields as the sale-installment cast, leaving PaymentTypeID 0,
        /// PaymentTypeName null and CreditDebitMultiplier null.
        /// </summary>
        public static explicit operator OrderPayment(RalsaZo.Models.WorkOrder.WorkOrderInstallment payment)
        {
            return new OrderPayment()
            {
                OrderPaymentID = payment.WorkOrderInstallmentID,
                OrderID = payment.WorkOrderID,
                PaymentDate = payment.Date,
                Value = (double)payment.Value
            };
        }
        /// <summary>
        /// No cast sets these card and TEF fields; the strings stay null until assigned after
        /// conversion.
        /// </summary>
        public string AcquirerCnpj { get; set; }
        public string TefProvider { get; set; }
        public string AuthCode { get; set; }
        public string TerminalID { get; set; }
        public string CardBrand { get; set; }
        public string TefData { get; set; }
        /// <summary>
        /// Stays false after every cast above, as does IsPix.
        /// </summary>
        public bool IsTefIntegrated { get; set; }
        public string CardType { get; set; }
        public bool IsPix { get; set; }
    }
}
