/*
 * Guards that stop at the first broken rule by throwing. Unlike ValidationResult, which records
 * every failure, they collect no message and return nothing.
 */
using RalsaZo.InvoiceIssuer.Exceptions;
using System;

namespace RalsaZo.InvoiceIssuer.Utility.Validation
{
    /// <summary>
    /// Guard checks that throw at the first failure: request checks raise InvalidRequestException,
    /// argument checks ArgumentException.
    /// </summary>
    public static class AssertionConcern
    {
        public static void AssertRequestTrue(bool value, string message)
        {
            if (!value) throw new InvalidRequestException(message);
        }

        public static void AssertArgumentTrue(bool value, string message)
        {
            if (!value) throw new ArgumentException(message);
        }

        public static void AssertArgumentNotNull(object value, string message)
        {
            // A null parameter name leaves message as the only text the exception carries.
            if (value == null) throw new ArgumentNullException(null, message);
        }

        public static void AssertArgumentNotNullEmpty(string value, string message)
        {
            // Empty strings fail as well as null; whitespace-only text passes.
            if (string.IsNullOrEmpty(value)) throw new ArgumentException(message);
        }
    }
}
