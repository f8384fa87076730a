using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    /// <summary>
    /// Exceção de falha de algum campo obrigatório
    /// </summary>
    public class InvalidRequestException : ArgumentException
    {
        /// <summary>
        /// Derives from ArgumentException, so handlers catching that type also catch this one.
        /// </summary>
        public InvalidRequestException(string message) : base(message)
        {

        }
    }
}
