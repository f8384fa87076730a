/*
 * Payment intention states 0 to 8; UNKNOWN at 0 is what an unset status holds.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public enum PaymentIntentionStatus
    {
        UNKNOWN = 0,
        CREATED = 1,
        FINISHED = 2,
        ON_TERMINAL = 3,
        CANCELED = 4,
        ERROR = 5,
        PROCESSING = 6,
        OPEN = 7,
        PENDING = 8,
    }
}
