/*
 * Root exception type of this namespace, from which the certificate and service errors derive, so
 * a single catch of this type handles them all. It adds only a Portuguese default message to
 * Exception.
 */
using System;

namespace RalsaZo.ZenvoVo.Exceptions
{
    public class ZenvoVoException : Exception
    {
        #region // ZenvoVoException FIELDS

        private const string ERROR_MESSAGE = "Erro no processamento da solicitação";

        #endregion // ZenvoVoException FIELDS

        #region // ZenvoVoException PROPERTIES

        #endregion // ZenvoVoException PROPERTIES

        #region // ZenvoVo CONSTRUCTORS

        public ZenvoVoException() : base(ERROR_MESSAGE) { }

        public ZenvoVoException(string message) : base(message) { }

        public ZenvoVoException(string message, Exception innerException) : base(message, innerException) { }

        #endregion // ZenvoVo CONSTRUCTORS

        #region // ZenvoVo METHODS

        #endregion // ZenvoVo METHODS
    }
}
