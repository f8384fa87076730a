using System;

namespace RalsaZo.InvoiceIssuer.Exceptions
{
    /// <summary>
    /// Exceção de validação de invoice, há alguma incoerencia entre o modelo e a emissão
    /// </summary>
    public class FiscalValidationException : InvalidOperationException
    {
        /// <summary>
        /// Raised when the model and the emission disagree.
        /// </summary>
        public FiscalValidationException(string message) : base(message)
        {

        }

        public FiscalValidationException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
