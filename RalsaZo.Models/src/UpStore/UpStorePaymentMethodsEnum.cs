/*
 * Payment method codes, the first six labelled for display with Description attributes; the
 * numbers have gaps, running from 10 to 108.
 */
using System.ComponentModel;

namespace RalsaZo.Models.UpStore
{
    public enum UpStorePaymentMethodsEnum
    {
        [Description("Boleto")]
        Billet = 10,

        [Description("PIX")]
        Pix = 20,

        [Description("In App Purchase")]
        InAppPurchase = 30,

        [Description("Transferência Online")]
        Bankline = 60,

        [Description("Cartão de Crédito")]
        CreditCard = 99,

        [Description("Pagamento pela IziCredito")]
        IziCredito = 102,
        /// <summary>
        /// Members from here on carry no Description attribute, so a Description lookup finds none
        /// for them.
        /// </summary>
        BANK_SLIP = 103,
        BankInvoice = 104,
        Boleto = 105,
        DebitBankTransfer = 106,
        Marvin = 107,
        RalsaZoPaymentCash = 108,
    }
}
