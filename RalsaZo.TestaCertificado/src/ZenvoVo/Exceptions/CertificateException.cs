/*
 * Base type for the certificate errors in this namespace. Its IsThisKindException is the broadest
 * certificate test, and ExceptionHelper.GetCertificateException tries it last, after every more
 * specific subclass test has failed.
 */
using System;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public class CertificateException : ZenvoVoException
    {
        #region // ZenvoVoException FIELDS

        private const string ERROR_MESSAGE = "Erro no certificado digital";

        #endregion // ZenvoVoException FIELDS

        #region // ZenvoVoException PROPERTIES

        #endregion // ZenvoVoException PROPERTIES

        #region // ZenvoVo CONSTRUCTORS

        public CertificateException() : base(ERROR_MESSAGE) { }

        public CertificateException(string message) : base(message) { }

        public CertificateException(string message, Exception innerException) : base(message, innerException) { }

        #endregion // ZenvoVo CONSTRUCTORS

        #region // ZenvoVo METHODS

        public static bool IsThisKindException(Exception ex)
        {
            var message = RalsaZo.Library.Text.RemoveDiacritics(ex.Message);

            var targetSite = ex.TargetSite != null ? ex.TargetSite.ToString() : string.Empty;
            // Matches when the text of the throwing method's signature names the cryptography
            // namespace, ignoring case. An exception that was never thrown has no TargetSite, so
            // its empty string falls through to the type test.
            if (targetSite.IndexOf("System.Security.Cryptography", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            // The is test also accepts subclasses of CryptographicException.
            if (ex is System.Security.Cryptography.CryptographicException)
                return true;

            return false;
        }

        #endregion // ZenvoVo METHODS
    }
}
