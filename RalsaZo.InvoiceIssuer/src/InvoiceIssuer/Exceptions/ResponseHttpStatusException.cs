/*
 * Error for an unexpected HTTP status; it keeps the code in StatusCode and builds a message whose
 * advice depends on whether the status is a server error.
 */
using System;
using System.Net;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    /// <summary>
    /// Resposta recebida da SEFAZ ou prefeitura com um status HTTP que não representa o retorno esperado (e.g. 404, 500).
    /// </summary>
    public class ResponseHttpStatusException : ResponseException
    {
        public HttpStatusCode StatusCode { get; }

        public ResponseHttpStatusException(HttpStatusCode statusCode, Exception innerException = null) :
            base(BuildMessage(statusCode), innerException)
        {
            StatusCode = statusCode;
        }

        private static string BuildMessage(HttpStatusCode statusCode)
        {
            var statusDescription = $"HTTP {(int)statusCode} ({statusCode})";

            // Codes 500 and above point to service instability; e.g. 503 gives "HTTP 503
            // (ServiceUnavailable)" with retry advice, while 404 gives "HTTP 404 (NotFound)" with
            // URL and provider-configuration advice.
            if ((int)statusCode >= 500)
            {
                return $"Falha de comunicação com a SEFAZ ou prefeitura: o servidor respondeu {statusDescription}, o que " +
                    "indica indisponibilidade ou instabilidade. Verifique a disponibilidade da SEFAZ do seu " +
                    "estado e tente novamente.";
            }

            return $"Falha de comunicação com a SEFAZ ou prefeitura: o servidor respondeu {statusDescription} em vez do " +
                "retorno esperado. Verifique a URL e a configuração do provedor.";
        }
    }
}
