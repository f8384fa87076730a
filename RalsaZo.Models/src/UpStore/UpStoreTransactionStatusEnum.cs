using System.ComponentModel;

namespace RalsaZo.Models.UpStore
{
    /// <summary>
    /// No explicit numbers, so OnGoing is 0 and reads as the unset value; the order sets every
    /// stored code, so only append new members.
    /// </summary>
    public enum UpStoreTransactionStatusEnum
    {
        /// <summary>
        /// Em andamento.
        /// </summary>
        [Description("Em andamento")]
        OnGoing,

        /// <summary>
        /// Pago.
        /// </summary>
        [Description("Pago")]
        Success,

        /// <summary>
        /// Cancelado.
        /// </summary>
        [Description("Cancelado")]
        Canceled,

        /// <summary>
        /// Erro.
        /// </summary>
        [Description("Erro")]
        Error,

        /// <summary>
        /// Em disputa.
        /// </summary>
        [Description("Em disputa")]
        InDispute,

        /// <summary>
        /// Ainda não enviado.
        /// </summary>
        [Description("Ainda não enviado")]
        NotRequested,

        /// <summary>
        /// Reembolso.
        /// </summary>
        [Description("Reembolso")]
        Refund,
        Approved,
        Chargeback,
        New,
        Paid,
        Pending,
        Refunded,
        Refused,
        Unknown,
        Verifying,
        WaitingPayment,
    }
}
