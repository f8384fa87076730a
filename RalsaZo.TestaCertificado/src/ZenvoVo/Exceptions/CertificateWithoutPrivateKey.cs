/*
 * Marks a certificate that lacks a private key, storing its subject and naming it in the default
 * message. ExceptionHelper creates this type with the subject of the certificate it was given, or
 * with null when it has none.
 */
using System;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public class CertificateWithoutPrivateKey : CertificateException
    {
        #region // ZenvoVoException FIELDS

        #endregion // ZenvoVoException FIELDS

        #region // ZenvoVoException PROPERTIES

        public string CertificateSubject { get; set; }

        #endregion // ZenvoVoException PROPERTIES

        #region // ZenvoVo CONSTRUCTORS

        public CertificateWithoutPrivateKey(string certificateSubject) : base(GetMessage(null, certificateSubject))
        {
            this.CertificateSubject = certificateSubject;
        }

        public CertificateWithoutPrivateKey(string certificateSubject, string message) : base(GetMessage(message, certificateSubject))
        {
            this.CertificateSubject = certificateSubject;
        }

        public CertificateWithoutPrivateKey(string certificateSubject, string message, Exception innerException) : base(GetMessage(message, certificateSubject), innerException)
        {
            this.CertificateSubject = certificateSubject;
        }

        #endregion // ZenvoVo CONSTRUCTORS

        #region // ZenvoVo METHODS

        public static bool IsThisKindException(Exception ex)
        {
            var message = RalsaZo.Library.Text.RemoveDiacritics(ex.Message);
            var targetSite = ex.TargetSite != null ? ex.TargetSite.ToString() : string.Empty;

            // The Portuguese pattern is unaccented and is compared against the output of
            // RemoveDiacritics.
            if (message.IndexOf("deve possuir chave privada", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            // Any message containing "private key", in any case, matches no matter what else it
            // says. ExceptionHelper runs this test before the expiry and SSL tests, so a message
            // naming both a private key and an expired certificate becomes this type.
            if (message.IndexOf("private key", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            return false;
        }

        /// <summary>
        /// The default is used only when the message is null or empty, and a null subject then
        /// shows as empty text.
        /// </summary>
        private static string GetMessage(string message, string certificateSubject)
        {
            if (!string.IsNullOrEmpty(message))
                return message;

            return string.Format("Certificado Digital sem chave privada -- Certificado: {0}", certificateSubject);
        }

        #endregion // ZenvoVo METHODS
    }
}
