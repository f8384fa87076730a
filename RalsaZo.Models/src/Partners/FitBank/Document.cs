namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de Retorno de Documentos de Pessoa Física
    /// </summary>
    public class Document
    {
        /// <summary>
        /// Arquivo do Documento
        /// </summary>
        public string DocumentFile { get; set; }

        /// <summary>
        /// Formato do Documento
        /// </summary>
        public int? DocumentFormat { get; set; }

        /// <summary>
        /// Nome do Documento
        /// </summary>
        public string DocumentName { get; set; }

        /// <summary>
        /// Tipo do documento
        /// </summary>
        public int DocumentType { get; set; }

        /// <summary>
        /// Descrição do Documento
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Data de expiração do Documento
        /// </summary>
        public string ExpirationDate { get; set; }

        /// <summary>
        /// Chave de acesso do Documento
        /// </summary>
        public string DocumentKey { get; set; }
    }
}
