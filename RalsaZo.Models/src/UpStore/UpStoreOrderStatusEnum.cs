using RalsaZo.Models.Common;
using System.ComponentModel;

namespace RalsaZo.Models.UpStore
{
    /// <summary>
    /// Numbers 3 and 8 are skipped; keep the explicit values when adding members.
    /// </summary>
    public enum UpStoreOrderStatusEnum
    {
        /// <summary>
        /// Status do pedido novo de loja virtual.
        /// </summary>
        [Description("Novo")]
        New = 1,

        /// <summary>
        /// Status do pedido faturado de loja virtual.
        /// </summary>
        [Description("Faturado")]
        Billed = 2,

        /// <summary>
        /// Status do pedido de não conformidade de loja virtual.
        /// </summary>
        [Description("Não Conformidade")]
        NonCompliance = 4,

        /// <summary>
        /// Status do pedido atrasado de loja virtual.
        /// </summary>
        [Description("Atrasado")]
        Delayed = 5,

        /// <summary>
        /// Status do pedido sem pagamento de loja virtual.
        /// </summary>
        [Description("Sem Pagamento")]
        NoPayment = 6,

        /// <summary>
        /// Status do pedido cancelado de loja virtual.
        /// </summary>
        [Description("Cancelado")]
        Canceled = 7,

        /// <summary>
        /// Status do pedido aguardando pagamento de loja virtual.
        /// </summary>
        [Description("Aguardando Pagamento")]
        WaitingPayment = 9,

        /// <summary>
        /// Status do pedido pago de loja virtual.
        /// </summary>
        [Description("Pago")]
        Paid = 10,
        Active = 11,
        Approved = 12,
        AuthorizationPending = 13,
        Confirmed = 14,
        Error = 15,
        Expired = 16,
        Incomplete = 17,
        PendingPayment = 18,
        Released = 19,
        Voided = 20,
    }
}
