using RalsaZo.Models.Common;
using System.ComponentModel;

namespace RalsaZo.Models.Queue
{
    /// <summary>
    /// Status da fila.
    /// </summary>
    public enum QueueOperationStatusEnum
    {
        /// <summary>
        /// Fila de envio nova
        /// </summary>
        [Description("Pendente")]
        New = 1,

        /// <summary>
        /// Fila de envio criada
        /// </summary>
        [Description("Processando")]
        Executing,

        /// <summary>
        /// Fila de envio criada
        /// </summary>
        [Description("Processado com sucesso")]
        Success,

        /// <summary>
        /// Fila de envio criada
        /// </summary>
        [Description("Processado com erro")]
        Error,

        /// <summary>
        /// Fila de informação
        /// </summary>
        [Description("Informação")]
        Information,

        Emty,
        Completed,
    }
}
