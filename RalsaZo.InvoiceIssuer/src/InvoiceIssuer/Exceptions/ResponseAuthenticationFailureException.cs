/*
 * Response error for authentication refusals; the constructor without a message supplies fixed
 * text about HTTP 401/403, while the other accepts a custom message.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    public class ResponseAuthenticationFailureException : ResponseException
    {
        public ResponseAuthenticationFailureException(Exception innerException = null) :
            this("Falha de comunicação com a SEFAZ ou prefeitura: acesso negado (HTTP 401/403). " +
                "Verifique o certificado digital e as credenciais informadas.", innerException)
        {
        }

        public ResponseAuthenticationFailureException(string message, Exception innerException = null) :
            base(message, innerException)
        {
        }
    }
}
