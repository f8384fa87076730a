/*
 * Reports a certificate whose root authority is not installed, keeping the subject name, issuer
 * and thumbprint and quoting all three in the default message. The constructors compute the
 * message through GetMessage before the base constructor runs, then copy the three values into
 * properties. IsThisKindException decides from message text alone whether another exception
 * belongs to this kind.
 */
using System;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public class CertificateInvalidRootCertificateException : CertificateException
    {
        #region // CertificateInvalidRootCertificateException FIELDS

        #endregion // CertificateInvalidRootCertificateException FIELDS

        #region // CertificateInvalidRootCertificateException PROPERTIES

        public string CertificateSubjectName { get; set; }

        public string CertificateIssuer { get; set; }

        public string Thumbprint { get; set; }

        #endregion // CertificateInvalidRootCertificateException PROPERTIES

        #region // CertificateInvalidRootCertificateException CONSTRUCTORS

        public CertificateInvalidRootCertificateException(string certificateSubjectName, string certificateIssuer, string thumbprint) : base(GetMessage(null, certificateSubjectName, certificateIssuer, thumbprint))
        {
            this.CertificateSubjectName = certificateSubjectName;
            this.CertificateIssuer = certificateIssuer;
            this.Thumbprint = thumbprint;
        }

        public CertificateInvalidRootCertificateException(string certificateSubjectName, string certificateIssuer, string thumbprint, string message) : base(GetMessage(message, certificateSubjectName, certificateIssuer, thumbprint))
        {
            this.CertificateSubjectName = certificateSubjectName;
            this.CertificateIssuer = certificateIssuer;
            this.Thumbprint = thumbprint;
        }

        public CertificateInvalidRootCertificateException(string certificateSubjectName, string certificateIssuer, string thumbprint, string message, Exception innerException) : base(GetMessage(message, certificateSubjectName, certificateIssuer, thumbprint), innerException)
        {
            this.CertificateSubjectName = certificateSubjectName;
            this.CertificateIssuer = certificateIssuer;
            this.Thumbprint = thumbprint;
        }

        #endregion // CertificateInvalidRootCertificateException CONSTRUCTORS

        #region // CertificateInvalidRootCertificateException METHODS

        public static bool IsThisKindException(Exception ex)
        {
            var message = RalsaZo.Library.Text.RemoveDiacritics(ex.Message);
            var targetSite = ex.TargetSite != null ? ex.TargetSite.ToString() : string.Empty;

            // The test looks only for a closed underlying connection, in unaccented Portuguese or
            // in English, ignoring case. It checks no certificate detail.
            if (message.IndexOf("a conexao subjacente estava fechada", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            // CertificateSslException.IsThisKindException also matches this English text through
            // its shorter "underlying connection" pattern. ExceptionHelper.GetCertificateException
            // consults that test but not this one, so there such a message becomes a
            // CertificateSslException.
            if (message.IndexOf("The underlying connection was closed", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            return false;
        }

        /// <summary>
        /// A non-empty message is returned unchanged, and the three values are then found only in
        /// the properties. Otherwise they fill the placeholders in order as root certificate,
        /// issuer and thumbprint, with null values shown as empty text.
        /// </summary>
        private static string GetMessage(string message, string certificateSubjectName, string certificateIssuer, string thumbprint)
        {
            if (!string.IsNullOrEmpty(message))
                return message;

            return string.Format("Certificado Digital com raiz certificadora não instalada -- Certificado Raiz: {0} -- Emissor: {1} -- Thumbprint: {2}",
                                 certificateSubjectName,
                                 certificateIssuer,
                                 thumbprint);
        }

        #endregion // CertificateInvalidRootCertificateException METHODS
    }
}
