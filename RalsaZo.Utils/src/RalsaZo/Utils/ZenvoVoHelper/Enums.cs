/*
 * Numeric codes for payment methods and for whether a party is a company, individual or foreigner.
 */
namespace RalsaZo.Utils.ZenvoVoHelper
{
    public enum PaymentType
    {
        None = 0, // Use if no payment type is registered.

        Money = 1,

        Check = 2,

        CreditCard = 3,

        DebitCard = 4,

        StoreCredit = 5,

        ValeAlimentacao = 10,

        ValeRefeicao = 11,

        ValePresente = 12,

        /// <summary>
        /// Shares value 12 with ValePresente, so the two compare equal and converting 12 back to a
        /// name may yield either.
        /// </summary>
        Vale = 12,

        ValeCombustivel = 13,

        BankBillet = 15, // Boleto.

        Other = 99
    }
    public enum PersonType
    {
        /// <summary>
        /// Zero is the default, so an unset PersonType reads as Company.
        /// </summary>
        Company = 0,

        Person = 1,

        Foreigner = 2
    }
}
