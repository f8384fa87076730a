/*
 * Transaction states numbered 0 to 9, with None at 0 as the value of an unset field.
 */
namespace RalsaZo.Models.PayFaster
{
    public enum PayfasterTransactionStatusEnum
    {
        None = 0,

        Chargedback = 1,

        Refused = 2,

        Authorized = 3,

        WaitingPayment = 4,

        Paid = 5,

        PendingRefund = 6,

        Refunded = 7,

        Processing = 8,

        PendingReview = 9
    }
}
