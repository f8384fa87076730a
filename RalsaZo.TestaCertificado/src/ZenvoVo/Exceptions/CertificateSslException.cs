/*
 * Describes a failure to set up a secure connection with a certificate, keeping the target URL and
 * the certificate's subject and issuer. GetMessage builds the default text from those three
 * values, and IsThisKindException classifies another exception by its message. ExceptionHelper
 * builds this type from the certificate and URL it was given, once the removed, password, private
 * key and expiry tests have failed.
 */
using System;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public class CertificateSslException : CertificateException
    {
        #region // CertificateSslException FIELDS

        #endregion // CertificateSslException FIELDS

        #region // CertificateSslException PROPERTIES

        public string CertificateSubject { get; set; }

        public string CertificateIssuer { get; set; }

        public string Url { get; set; }

        #endregion // CertificateSslException PROPERTIES

        #region // CertificateSslException CONSTRUCTORS

        public CertificateSslException(string url, string certificateSubject, string certificateIssuer) : base(GetMessage(null, url, certificateSubject, certificateIssuer))
        {
            this.Url = url;
            this.CertificateSubject = certificateSubject;
            this.CertificateIssuer = certificateIssuer;
        }

        public CertificateSslException(string url, string certificateSubject, string certificateIssuer, string message) : base(GetMessage(message, url, certificateSubject, certificateIssuer))
        {
            this.Url = url;
            this.CertificateSubject = certificateSubject;
            this.CertificateIssuer = certificateIssuer;
        }

        public CertificateSslException(string url, string certificateSubject, string certificateIssuer, string message, Exception innerException) : base(GetMessage(message, url, certificateSubject, certificateIssuer), innerException)
        {
            this.Url = url;
            this.CertificateSubject = certificateSubject;
            this.CertificateIssuer = certificateIssuer;
        }

        #endregion // CertificateSslException CONSTRUCTORS

        #region // CertificateSslException METHODS

        public static bool IsThisKindException(Exception ex)
        {
            // Unlike the sibling tests, this one searches the raw message without
            // RemoveDiacritics, so each pattern is compared with the text exactly as the exception
            // gives it, apart from case.
            var message = ex.Message;
            var targetSite = ex.TargetSite != null ? ex.TargetSite.ToString() : string.Empty;

            // Both parts must appear, so a Portuguese secure channel message that does not mention
            // SSL is not matched by this rule.
            if (message.IndexOf("canal seguro", StringComparison.CurrentCultureIgnoreCase) != -1 &&
                message.IndexOf("ssl", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            if (message.IndexOf("could not establish secure channel", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            if (message.IndexOf("subjacente estava fechada", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            // This broad pattern covers any message that mentions the underlying connection,
            // including the closed-connection text tested by
            // CertificateInvalidRootCertificateException.
            if (message.IndexOf("underlying connection", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            if (message.IndexOf("Erro ao fazer a solicitacao HTTP", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            return false;
        }

        /// <summary>
        /// A non-empty message is kept as given. Otherwise URL, subject and issuer fill the
        /// placeholders in that order, and a null value leaves its slot empty.
        /// </summary>
        private static string GetMessage(string message, string url, string certificateSubject, string certificateIssuer)
        {
            if (!string.IsNullOrEmpty(message))
                return message;

            return string.Format("Erro ao tentar estabelecer a conexão segura com Portal da Nota Fiscal Eletrônica utilizando o certificado. Verifique seu certificado e tente novamente -- Url: {0} -- Certificado: {1} -- Emissor Certificado: {2}",
                                 url,
                                 certificateSubject,
                                 certificateIssuer);
        }

        #endregion // CertificateSslException METHODS
    }
}
