using System.ComponentModel;
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Sale
{
    /// <summary>
    /// Impresso is 99, well outside the 0 to 7 range; only the first three members carry a
    /// Description attribute.
    /// </summary>
    public enum PickingOrderStatusEnum
    {
        /// <summary>
        /// Não definido
        /// </summary>
        [Description("Não definido")]
        NaoDefinido = 0,

        /// <summary>
        /// Em separação
        /// </summary>
        [Description("Em separação")]
        EmSeparacao = 1,

        /// <summary>
        /// Separado parcial
        /// </summary>
        [Description("Separado parcial")]
        SeparadoParcial = 2,

        /// <summary>
        /// Separado
        /// </summary>
        Separado = 3,

        /// <summary>
        /// Checkpoint
        /// </summary>
        Checkpoint = 4,

        /// <summary>
        /// Finalizado
        /// </summary>
        Finalizado = 5,

        /// <summary>
        /// Cancelado
        /// </summary>
        Cancelado = 6,

        /// <summary>
        /// Aguardando reprocessamento
        /// </summary>
        AguardandoReprocessamento = 7,

        /// <summary>
        /// Impresso
        /// </summary>
        Impresso = 99,
        PDV = 100,
        PDVDeliveried = 101,
        ProcessingIssueInvoice = 102,
        ReProcessSeparate = 103,
        Separated = 104,
        SepareteProblem = 105,
    }
}
