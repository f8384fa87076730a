/*
 * Payment states 1 to 9; Unknown is 8, not 0, and 0 names none.
 */
namespace RalsaZo.Models.Partners.PicPay
{
    public enum PicPayStatusEnum
    {
        Created = 1,
        Expired = 2,
        Analysis = 3,
        Paid = 4,
        Completed = 5,
        Refunded = 6,
        Chargeback = 7,
        Unknown = 8,
        Cancelled = 9,
    }
}
