/*
 * Voucher brands; Alelo, at 0, is the default value.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public enum VoucherType
    {
        Alelo = 0,
        Sodexo = 1,
    }
}
