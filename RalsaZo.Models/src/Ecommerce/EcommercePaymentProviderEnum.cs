/*
 * Names e-commerce payment providers by fixed integer codes; the codes start at 2 and skip 10, 12
 * and 13.
 */
namespace RalsaZo.Models.Ecommerce
{
    public enum EcommercePaymentProviderEnum
    {
        //BCash
        BCash = 2,

        //Pagseguro
        PagSeguro = 3,

        BraBillet = 4,

        BraCreditDebitCard = 5,

        BraAccountTransfer = 6,

        PayU = 7,

        Paypal = 8,
        Getnet = 9,
        PicPay = 11,

        MercadoPagoPaymentLink = 14,
        MercadoPago = 15,
    }
}
