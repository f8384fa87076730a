using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    /// <summary>
    /// A requisição para a SEFAZ ou prefeitura atingiu o tempo limite de espera por uma resposta (timeout).
    /// </summary>
    public class ResponseTimeoutException : ResponseException
    {
        /// <summary>
        /// Produced for RestSharp timeouts, for timeout-worded transport errors, and for
        /// CURLE_OPERATION_TIMEDOUT.
        /// </summary>
        public ResponseTimeoutException(Exception innerException = null) :
            base("Falha de comunicação com a SEFAZ ou prefeitura: a requisição atingiu o tempo limite de tentativa de " +
                "emissão. Isso pode indicar que o serviço está indisponível ou apresentando instabilidade. Tente" +
                " repetir a operação. Caso o problema persista, tente novamente mais tarde.", innerException)
        {
        }
    }
}
