using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de retorno dos objetos de consulta pix
    /// </summary>
    public class PixInfo : BasePix
    {
        /// <summary>
        /// Descrição do Erro
        /// </summary>
        public string ErroDescription { get; set; }

        /// <summary>
        /// Código do Erro
        /// </summary>
        public string ErroCode { get; set; }

        /// <summary>
        /// Valor do Comprovante
        /// </summary>
        public string ReceiptValue { get; set; }

        /// <summary>
        /// Tag do PIX
        /// </summary>
        public List<string> Tags { get; set; }
    }
}
