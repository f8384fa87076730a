using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    /// <summary>
    /// Erro de conexão SSL/TLS (handshake falhou ou destino inacessível na rede) ao se comunicar com a SEFAZ ou prefeitura.
    /// </summary>
    public class ResponseConnectionException : ResponseException
    {
        /// <summary>
        /// Used when no HTTP status was received and the failure is not a timeout.
        /// </summary>
        public ResponseConnectionException(Exception innerException = null) :
            base("Falha de comunicação com a SEFAZ ou prefeitura: não foi possível estabelecer a " +
                "conexão segura com o servidor de destino (rede ou TLS). Verifique a disponibilidade da " +
                "SEFAZ do seu estado e tente novamente.", innerException)
        {
        }
    }
}
