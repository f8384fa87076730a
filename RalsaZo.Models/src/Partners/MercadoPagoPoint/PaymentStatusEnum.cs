/*
 * Payment states numbered 0 to 9 without gaps; Unknown is the default value.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public enum PaymentStatusEnum
    {
        Unknown= 0,
        Pending= 1,
        Approved= 2,
        Authorized = 3,
        Processing = 4,
        InMediation = 5,
        Rejected = 6,
        Cancelled = 7,
        Refunded = 8,
        ChargedBack = 9
    }
}
