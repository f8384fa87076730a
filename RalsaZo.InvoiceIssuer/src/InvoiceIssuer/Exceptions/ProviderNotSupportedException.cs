/*
 * Signals an unsupported provider; derives from NotImplementedException, so its handlers catch it.
 */
using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    public class ProviderNotSupportedException : NotImplementedException
    {
        public ProviderNotSupportedException(string message) : base(message)
        {

        }
    }
}
