/*
 * Refund states with lowercase names, so ToString yields lowercase text; unknown is 0.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public enum PaymentRefundStatus
    {
        unknown = 0,
        approved = 1,
        in_process = 2,
        rejected = 3,
        cancelled = 4,
        authorized = 5,

    }
}
