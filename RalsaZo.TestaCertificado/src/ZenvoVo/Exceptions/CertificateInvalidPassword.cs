/*
 * Signals a wrong certificate password with a fixed Portuguese default message, and lets
 * ExceptionHelper recognise such a failure from the text of another exception.
 */
using System;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public class CertificateInvalidPassword : CertificateException
    {
        #region // CertificateInvalidPassword FIELDS

        private const string ERROR_MESSAGE = "A senha do certificado é inválida";

        #endregion // CertificateInvalidPassword FIELDS

        #region // CertificateInvalidPassword PROPERTIES

        #endregion // CertificateInvalidPassword PROPERTIES

        #region // CertificateInvalidPassword CONSTRUCTORS

        public CertificateInvalidPassword() : base(ERROR_MESSAGE) { }

        public CertificateInvalidPassword(string message) : base(message) { }

        public CertificateInvalidPassword(string message, Exception innerException) : base(message, innerException) { }

        #endregion // CertificateInvalidPassword CONSTRUCTORS

        #region // CertificateInvalidPassword METHODS

        public static bool IsThisKindException(Exception ex)
        {
            var message = RalsaZo.Library.Text.RemoveDiacritics(ex.Message);
            var targetSite = ex.TargetSite != null ? ex.TargetSite.ToString() : string.Empty;

            // All three words must occur, in any order and case. The Portuguese patterns are
            // written without accents and are compared against the output of RemoveDiacritics.
            if (message.IndexOf("senha", StringComparison.CurrentCultureIgnoreCase) != -1 &&
                message.IndexOf("certificado", StringComparison.CurrentCultureIgnoreCase) != -1 &&
                message.IndexOf("invalida", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            // This is the English variant. Because "invalid" also occurs inside "invalida", a
            // mixed message holding "password", "certificate" and "invalida" matches here too.
            if (message.IndexOf("password", StringComparison.CurrentCultureIgnoreCase) != -1 &&
                message.IndexOf("certificate", StringComparison.CurrentCultureIgnoreCase) != -1 &&
                message.IndexOf("invalid", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            return false;
        }

        #endregion // CertificateInvalidPassword METHODS
    }

}
