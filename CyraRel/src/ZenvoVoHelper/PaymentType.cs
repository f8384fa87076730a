namespace CyraRel.ZenvoVoHelper
{
    /// <summary>
    /// Represents the available payment types.
    /// </summary>
    public enum PaymentType
    {
        /// <summary>
        /// None specified.
        /// </summary>
        None = 0,

        /// <summary>
        /// Money payment.
        /// </summary>
        Money = 1,

        /// <summary>
        /// Check payment.
        /// </summary>
        Check = 2,

        /// <summary>
        /// Credit card payment.
        /// </summary>
        CreditCard = 3,

        /// <summary>
        /// Debit card payment.
        /// </summary>
        DebitCard = 4,

        StoreCredit = 5,

        /// <summary>
        /// Numbers jump from 5 to 10. Every value is explicit, so member order does not matter.
        /// </summary>
        ValeAlimentacao = 10,

        ValeRefeicao = 11,

        ValePresente = 12,

        /// <summary>
        /// Vale shares 12 with ValePresente, so Enum.ToString of 12 may return either name, and
        /// parsing either name gives 12.
        /// </summary>
        Vale = 12,

        ValeCombustivel = 13,

        /// <summary>
        /// Bank billet payment.
        /// </summary>
        BankBillet = 15,

        /// <summary>
        /// Other payment type.
        /// </summary>
        Other = 99
    }
}
