/*
 * Base exception for failed exchanges with an external service, optionally carrying the provider's
 * raw response text.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    public class CommunicationException : Exception
    {
        public CommunicationException(string message, Exception innerException = null) :
            base(message, innerException)
        {
        }

        public string ProviderResponse { get; set; }
    }
}
