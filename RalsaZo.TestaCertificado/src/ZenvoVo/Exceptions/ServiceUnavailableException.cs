/*
 * Reports that the web service could not be reached, keeping the URL in use, and detects that case
 * from another exception's message. ExceptionHelper.GetZenvoVoException checks it before any
 * certificate test, so a connection failure is reported as this type even when a certificate test
 * would also match.
 */
using System;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public class ServiceUnavailableException : ZenvoVoException
    {
        #region // ServiceUnavailableException FIELDS

        private const string ERROR_MESSAGE = "Não foi possível conectar no webservice, verifique sua conexão com a internet. O webservice pode estar indisponível no momento, tente novamente em breve.";

        #endregion // ServiceUnavailableException FIELDS

        #region // ServiceUnavailableException PROPERTIES

        public string Url { get; set; }

        #endregion // ServiceUnavailableException PROPERTIES

        #region // ZenvoVo CONSTRUCTORS

        /// <summary>
        /// Only this constructor uses the fixed Portuguese message; the others take the message as
        /// given.
        /// </summary>
        public ServiceUnavailableException(string url) : base(ERROR_MESSAGE)
        {
            this.Url = url;
        }

        public ServiceUnavailableException(string url, string message) : base(message)
        {
            this.Url = url;
        }

        public ServiceUnavailableException(string url, string message, Exception innerException) : base(message, innerException)
        {
            this.Url = url;
        }

        #endregion // ZenvoVo CONSTRUCTORS

        #region // ServiceUnavailableException METHODS

        public static bool IsThisKindException(Exception ex)
        {
            var exMessage = RalsaZo.Library.Text.RemoveDiacritics(ex.Message);
            var targetSite = ex.TargetSite != null ? ex.TargetSite.ToString() : string.Empty;

            // Either English phrase is enough. The test looks for a substring and ignores case.
            if (exMessage.IndexOf("unable to connect to the remote server", StringComparison.CurrentCultureIgnoreCase) != -1 ||
                exMessage.IndexOf("an existing connection was forcibly closed by the remote host", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            // The Portuguese name-resolution text is written without accents and is compared
            // against the output of RemoveDiacritics.
            if (exMessage.IndexOf("o nome remoto nao pode ser resolvido", StringComparison.CurrentCultureIgnoreCase) != -1)
                return true;

            return false;
        }

        #endregion // ServiceUnavailableException METHODS
    }
}
