using System.Net;

namespace RalsaZo.InvoiceIssuer.Interfaces.Business
{
    /// <summary>
    /// Classe que representa um resposta genérica da API do InvoiceCalcClient
    /// </summary>
    public class InvoiceCalcResponse
    {
        /// <summary>
        /// Código de status da resposta
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// Conteúdo de retorno
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Mensagem de erro
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
