using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    /// <summary>
    /// Resposta da SEFAZ ou prefeitura recebida, porém com conteúdo inválido/inesperado (e.g. página HTML de erro retornada com status HTTP 200).
    /// </summary>
    public class ResponseInvalidContentException : ResponseException
    {
        /// <summary>
        /// reason is placed right after "documento", so it should read as a description of the
        /// document, for example "HTML".
        /// </summary>
        public ResponseInvalidContentException(string reason, Exception innerException = null) :
            base($"Falha de comunicação com a SEFAZ ou prefeitura: o servidor respondeu com um documento {reason}. " +
                "Isso costuma indicar instabilidade ou manutenção no serviço de destino. " +
                "Tente novamente mais tarde.", innerException)
        {
        }
    }
}
