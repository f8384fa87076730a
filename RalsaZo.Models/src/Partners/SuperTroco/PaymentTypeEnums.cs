using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.SuperTroco
{
    /// <summary>
    /// Member names are lower case, so any code that turns them into strings with ToString yields
    /// these exact names. Numbers start at 1, leaving 0 unmapped.
    /// </summary>
    public enum PaymentType
    {
        /// <summary>
        /// Valor default definido para o tipo de venda em dinheiro.
        /// </summary>
        money = 1,

        /// <summary>
        /// Valor default definido para o tipo de venda com débito.
        /// </summary>
        debitcard = 2,

        /// <summary>
        /// Valor default definido para o tipo de venda com crédito.
        /// </summary>
        creditcard = 3,

        /// <summary>
        /// Valor default definido para o tipo de venda com cheque.
        /// </summary>
        check = 4,

        /// <summary>
        /// Valor default definido para o tipo de venda com voucher.
        /// </summary>
        voucher = 5,

        /// <summary>
        /// Valor default definido para o tipo de venda com receitas.
        /// </summary>
        others = 6
    }

    /// <summary>
    /// The numbers do not line up with PaymentType: here 2 is voucher and 5 is debit, while in
    /// PaymentType 2 is debit and 5 is voucher. Convert by member, not by casting the number.
    /// </summary>
    public enum PaymentTypeView
    {
        /// <summary>
        /// Valor default definido para o tipo de venda em dinheiro.
        /// </summary>
        Dinheiro = 1,

        /// <summary>
        /// Valor default definido para o tipo de venda com voucher.
        /// </summary>
        Vale = 2,

        /// <summary>
        /// Valor default definido para o tipo de venda com crédito.
        /// </summary>
        CartaoDeCredito = 3,

        /// <summary>
        /// Valor default definido para o tipo de venda com cheque.
        /// </summary>
        Cheque = 4,

        /// <summary>
        /// Valor default definido para o tipo de venda com débito.
        /// </summary>
        CartaoDeDebito = 5,

        /// <summary>
        /// Valor default definido para o tipo de venda  Outros.
        /// </summary>
        Other = 6,
        pix = 7,
    }
}
