/*
 * Carries the expiry date of a certificate and builds a Portuguese message from it when the caller
 * gives none. Each constructor passes its arguments through GetMessage before the base constructor
 * runs, then stores the date in ExpireDate. IsThisKindException recognises an expiry from another
 * exception's text, which lets ExceptionHelper convert that exception into this type.
 */
using System;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public class CertificateExpiredException : CertificateException
    {
        #region // CertificateExpiredException FIELDS

        #endregion // CertificateExpiredException FIELDS

        #region // CertificateExpiredException PROPERTIES

        public DateTime? ExpireDate { get; set; }

        #endregion // CertificateExpiredException PROPERTIES

        #region // CertificateExpiredException CONSTRUCTORS

        public CertificateExpiredException(DateTime? expireDate) : base(GetMessage(null, expireDate))
        {
            this.ExpireDate = expireDate;
        }

        public CertificateExpiredException(DateTime? expireDate, string message) : base(GetMessage(message, expireDate))
        {
            this.ExpireDate = expireDate;
        }

        public CertificateExpiredException(DateTime? expireDate, string message, Exception innerException) : base(GetMessage(message, expireDate), innerException)
        {
            this.ExpireDate = expireDate;
        }

        #endregion // CertificateExpiredException CONSTRUCTORS

        #region // CertificateExpiredException METHODS

        public static bool IsThisKindException(Exception ex)
        {
            var message = RalsaZo.Library.Text.RemoveDiacritics(ex.Message);
            var targetSite = ex.TargetSite != null ? ex.TargetSite.ToString() : string.Empty;

            // Both words must appear somewhere in the message, in any order and case, so a message
            // holding only one of them does not match.
            if (message.IndexOf("expirado", StringComparison.CurrentCultureIgnoreCase) != -1 &&
                message.IndexOf("certificado", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            if (message.IndexOf("expired", StringComparison.CurrentCultureIgnoreCase) != -1 &&
                message.IndexOf("certificate", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            return false;
        }

        /// <summary>
        /// A non-empty message wins. Otherwise a present date is written as zero-padded day, month
        /// and four-digit year, with the current culture's date separator in place of the slash. A
        /// null date gives the fixed text. ExceptionHelper passes DateTime.MinValue rather than
        /// null when it has no certificate, so that path still yields the dated form.
        /// </summary>
        private static string GetMessage(string message, DateTime? expireDate)
        {
            if (!string.IsNullOrEmpty(message))
                return message;

            if (expireDate.HasValue)
                return string.Format("Certificado Digital venceu em {0}", expireDate.Value.ToString("dd/MM/yyyy"));

            return "Certificado Digital vencido";
        }

        #endregion // CertificateExpiredException METHODS
    }
}
