/*
 * Certificate error exception that derives from InvalidOperationException, so handlers for that
 * type catch it; it may wrap a cause.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    public class InvalidCertificateException : InvalidOperationException
    {
        public InvalidCertificateException(string message) : base(message)
        {

        }

        public InvalidCertificateException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
