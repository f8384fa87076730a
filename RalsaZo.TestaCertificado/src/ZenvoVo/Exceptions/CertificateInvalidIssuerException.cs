/*
 * Describes a certificate rejected because of its issuer, keeping the certificate's subject,
 * issuer and thumbprint as properties for the caller to read. Every constructor builds its message
 * with GetMessage before storing the three values, and only the issuer appears in the default
 * message. IsThisKindException returns false for any exception, so matching another exception's
 * text never selects this type.
 */
using System;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public class CertificateInvalidIssuerException : CertificateException
    {
        #region // CertificateInvalidIssuerException FIELDS

        #endregion // CertificateInvalidIssuerException FIELDS

        #region // CertificateInvalidIssuerException PROPERTIES

        public string CertificateSubject { get; set; }

        public string CertificateIssuer { get; set; }

        public string CertificateThumbprint { get; set; }

        #endregion // CertificateInvalidIssuerException PROPERTIES

        #region // CertificateInvalidIssuerException CONSTRUCTORS

        public CertificateInvalidIssuerException(string certificateSubject, string certificateIssuer, string certificateThumbprint) : base(GetMessage(null, certificateIssuer))
        {
            this.CertificateSubject = certificateSubject;
            this.CertificateIssuer = certificateIssuer;
            this.CertificateThumbprint = certificateThumbprint;
        }

        /// <summary>
        /// An empty message counts as absent, so passing string.Empty still produces the default
        /// text with the issuer.
        /// </summary>
        public CertificateInvalidIssuerException(string certificateSubject, string certificateIssuer, string certificateThumbprint, string message) : base (GetMessage(message, certificateIssuer))
        {
            this.CertificateSubject = certificateSubject;
            this.CertificateIssuer = certificateIssuer;
            this.CertificateThumbprint = certificateThumbprint;
        }

        public CertificateInvalidIssuerException(string certificateSubject, string certificateIssuer, string certificateThumbprint, string message, Exception innerException) : base(GetMessage(message, certificateIssuer), innerException)
        {
            this.CertificateSubject = certificateSubject;
            this.CertificateIssuer = certificateIssuer;
            this.CertificateThumbprint = certificateThumbprint;
        }

        #endregion // CertificateInvalidIssuerException CONSTRUCTORS

        #region // CertificateInvalidIssuerException METHODS

        public static bool IsThisKindException(Exception ex)
        {
            return false;
        }

        /// <summary>
        /// With no message, a null issuer is formatted as empty text, so the result ends right
        /// after the issuer label.
        /// </summary>
        private static string GetMessage(string message, string certificateIssuer)
        {
            if (!string.IsNullOrEmpty(message))
                return message;

            return string.Format("Certificado com emissor inválido -- Emissor: {0}", certificateIssuer);
        }

        #endregion // CertificateInvalidIssuerException METHODS
    }
}
