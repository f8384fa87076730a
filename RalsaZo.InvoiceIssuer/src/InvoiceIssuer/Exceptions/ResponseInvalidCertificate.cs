using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    /// <summary>
    /// Erro de certificado digital inválido, expirado ou não confiado ao se comunicar com a SEFAZ ou prefeitura.
    /// </summary>
    public class ResponseInvalidCertificate : ResponseException
    {
        /// <summary>
        /// Raised for CURLE_SSL_CERTPROBLEM by FromCURLCode.
        /// </summary>
        public ResponseInvalidCertificate(Exception innerException = null) :
            base("Falha de comunicação com a SEFAZ ou prefeitura: a conexão segura foi recusada por causa " +
                "do certificado digital. Verifique o certificado utilizado e a disponibilidade da " +
                "SEFAZ do seu estado.", innerException)
        {
        }
    }
}
