/*
 * Payment provider codes with gaps, such as no 5, 8 or 9; the first nine carry a Description
 * label.
 */
using System.ComponentModel;

namespace RalsaZo.Models.UpStore
{
    public enum UpStorePaymentProvidersEnum
    {
        [Description("Paypal")]
        Paypal = 1,

        [Description("BCash")]
        BCash = 2,

        [Description("PagSeguro")]
        PagSeguro = 3,

        [Description("PayFaster")]
        PayFaster = 4,

        [Description("PagarMe")]
        PagarMe = 6,

        [Description("Vindi")]
        Vindi = 7,

        [Description("GooglePay")]
        GooglePay = 10,

        [Description("ApplePay")]
        ApplePay = 11,

        [Description("IziCredito")]
        IziCredito = 12,
        /// <summary>
        /// Marvin and TOKEEN carry no Description attribute, unlike the members above, so a
        /// Description lookup finds none for them.
        /// </summary>
        Marvin = 13,
        TOKEEN = 14,
    }
}
