namespace RalsaZo.Models.Financial
{
    /// <summary>
    /// Value 4 is skipped and no member is 0; casting an unlisted integer still compiles and runs
    /// without error.
    /// </summary>
    public enum PaymentTypesEnum
    {
        /// <summary>
        /// Para tipo de pagamento DINHEIRO.
        /// </summary>
        Dinheiro = 1,

        /// <summary>
        /// Para tipo de pagamento VALE.
        /// </summary>
        Vale = 2,

        /// <summary>
        /// Para tipo de pagamento CARTAO DE CREDITO
        /// </summary>
        CartaoCredito = 3,

        /// <summary>
        /// Para tipo de pagamento CARTAO DE DEBITO
        /// </summary>
        CartaoDebito = 5,
        Bill = 6,
    }
}
