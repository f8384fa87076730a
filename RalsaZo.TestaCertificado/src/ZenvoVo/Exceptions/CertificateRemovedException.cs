/*
 * Represents a key set that cannot be reached, as when the token or smart card holding the
 * certificate is removed, and recognises that case from another exception's message.
 * ExceptionHelper checks this type first among the certificate errors, so it wins over every other
 * certificate test when several of them match.
 */
using System;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public class CertificateRemovedException : CertificateException
    {
        #region // CertificateRemovedException FIELDS

        private const string ERROR_MESSAGE = "O conjunto de chaves não está definido, o Token pode ter sido removido do computador";

        #endregion // CertificateRemovedException FIELDS

        #region // CertificateRemovedException PROPERTIES

        #endregion // CertificateRemovedException PROPERTIES

        #region // CertificateRemovedException CONSTRUCTORS

        public CertificateRemovedException() : base(ERROR_MESSAGE) { }

        public CertificateRemovedException(string message) : base(message) { }

        public CertificateRemovedException(string message, Exception innerException) : base(message, innerException) { }

        #endregion // CertificateRemovedException CONSTRUCTORS

        #region // CertificateRemovedException METHODS

        public static bool IsThisKindException(Exception ex)
        {
            //"O conjunto de chaves não está definido". "The keyset is not defined"

            var message = RalsaZo.Library.Text.RemoveDiacritics(ex.Message);
            var targetSite = ex.TargetSite != null ? ex.TargetSite.ToString() : string.Empty;

            // Each check is a substring test that ignores case. The Portuguese patterns carry no
            // accents and are compared against the output of RemoveDiacritics.
            if (message.IndexOf("o conjunto de chaves nao esta definido", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            if (message.IndexOf("the keyset is not defined", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            if (message.IndexOf("a chave nao existe", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            if (message.IndexOf("o cartao inteligente foi removido", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            // The invalid provider type text alone is not enough: the throwing method's signature
            // must also name the cryptography namespace, so the same wording thrown from other
            // code does not match.
            if (message.IndexOf("tipo de provedor invalido especificado", StringComparison.CurrentCultureIgnoreCase) != -1 && targetSite.IndexOf("System.Security.Cryptography", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            return false;
        }

        #endregion // CertificateRemovedException METHODS
    }
}
