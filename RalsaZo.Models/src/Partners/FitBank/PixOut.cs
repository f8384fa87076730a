namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de retorno dos objetos de pix para envios da fitbank
    /// </summary>
    public class PixOut : BasePix
    {
        /// <summary>
        /// Descrição do Erro
        /// </summary>
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Código do Erro
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// Url do Comprovante
        /// </summary>
        public string ReceiptUrl { get; set; }
    }
}
