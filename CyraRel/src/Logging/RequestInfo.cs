namespace CyraRel.Logging
{
    /// <summary>
    /// Informações de request da API do ERP
    /// </summary>
    /// <seealso cref="RalsaZo.Erp.Interfaces.Logging.IRequestInfo" />
    public class RequestInfo : RalsaZo.Erp.Interfaces.Logging.IRequestInfo
    {
        /// <summary>
        /// Identificador do request do usuario
        /// </summary>
        public string RequestID { get; set; }
        /// <summary>
        /// Url do servico chamado
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// Metodo Http usado Get, Post, Put, Delete
        /// </summary>
        public string HttpVerb { get; set; }
        /// <summary>
        /// Codigo da instalação que esta requisitando
        /// </summary>
        public int InstallID { get; set; }
        /// <summary>
        /// Ip de origem da requisicação
        /// </summary>
        public string Ip { get; set; }
        /// <summary>
        /// Token de autenticação do usuario que requisitou a operacao
        /// </summary>
        public string AuthToken { get; set; }
    }

    /// <summary>
    /// Informações de request da API do InvoiceIssuer
    /// </summary>
    /// <seealso cref="RalsaZo.Interfaces.Logging.IRequestInfo" />
    class RequestInfoInvoiceIssuer : RalsaZo.Interfaces.Logging.IRequestInfo
    {
        /// <summary>
        /// Identificador do request do usuario
        /// </summary>
        public string RequestID { get; set; }
        /// <summary>
        /// Url do servico chamado
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// Metodo Http usado Get, Post, Put, Delete
        /// </summary>
        public string HttpVerb { get; set; }
        /// <summary>
        /// Codigo da instalação que esta requisitando
        /// </summary>
        public int InstallID { get; set; }
        /// <summary>
        /// Ip de origem da requisicação
        /// </summary>
        public string Ip { get; set; }
        /// <summary>
        /// Número da série da nota.
        /// </summary>
        /// <value>
        /// Caso a nota seja específica, setamos o número da sua série.
        /// </value>
        public string InvoiceSerie { get; set; }
        /// <summary>
        /// Número da nota
        /// </summary>
        /// <value>
        /// Caso a nota seja específica, setamos o seu número.
        /// </value>
        public long? InvoiceNumber { get; set; }
    }
}
