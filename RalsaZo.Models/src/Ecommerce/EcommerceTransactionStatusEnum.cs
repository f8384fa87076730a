/*
 * Transaction states numbered 0 to 5; OnGoing is 0 and so the default.
 */
namespace RalsaZo.Models.Ecommerce
{
    public enum EcommerceTransactionStatusEnum
    {
        OnGoing = 0,
        Success = 1,
        Canceled = 2,
        Error = 3,
        Approved = 4,
        Refused = 5,
    }
}
