/*
 * Card payment kinds; CreditCard, at 0, is the default.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public enum PaymentTypeEnum
    {
        CreditCard = 0,
        DebitCard = 1,
        VoucherCard = 2
    }
}
