namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de retorno dos objetos de pix para Devoluções da fitbank
    /// </summary>
    public class PixInRefund : BasePix
    {

        /// <summary>
        /// Data da Devolução
        /// </summary>
        public string RefundDate { get; set; }

        /// <summary>
        /// Código do Estorno
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Motivo do Estorno
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Mensagem do Cliente
        /// </summary>
        public string CustomerMessage { get; set; }

        /// <summary>
        /// Id Final que Iniciou a Transação
        /// </summary>
        public string InitiationEndToEndId { get; set; }

        /// <summary>
        /// Número do Documento da Iniciação
        /// </summary>
        public string InitiationDocumentNumber { get; set; }

        /// <summary>
        /// Motivo do Estorno do PIX de Entrada
        /// </summary>
        public string RefundPixInReason { get; set; }

        /// <summary>
        /// Url do Comprovante
        /// </summary>
        public string ReceiptUrl { get; set; }
    }
}
