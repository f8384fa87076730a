/*
 * Billet states numbered 0 to 6; UNKNOWN is 0 and so the default.
 */
namespace RalsaZo.Models.Financial
{
    public enum BilletStatusEnum
    {
        UNKNOWN = 0,
        NOT_ISSUED = 1,
        PAID = 2,
        EXPIRED = 3,
        REGISTERED = 4,
        CANCELED = 5,
        ABERTO = 6,
    }
}
