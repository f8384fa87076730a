using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    /// <summary>
    /// A requisição para a SEFAZ ou prefeitura não obteve um status de retorno.
    /// </summary>
    public class ResponseNoStatusException : ResponseException
    {
        /// <summary>
        /// Produced for a status-0 reply from FromHttpStatusCode, and as the final fallback of
        /// FromRestResponse.
        /// </summary>
        public ResponseNoStatusException(Exception innerException = null) :
            base("Falha de comunicação com a SEFAZ ou prefeitura: a requisição não obteve um status de retorno. Repita " +
                "a operação.", innerException)
        {
        }
    }
}
