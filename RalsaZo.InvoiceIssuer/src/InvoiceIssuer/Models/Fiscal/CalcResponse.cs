/*
 * Result of a calculation: either a failure carrying an HTTP status and error messages, or an OK
 * status carrying the invoice.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    using RalsaZo.InvoiceIssuer.Models.Validation;
    using System.Collections.Generic;
    using System.Net;

    public class CalcResponse
    {
        public Invoice invoice { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public List<ErrorMessage> errors { get; set; }

        /// <summary>
        /// Wraps the single message in a new list, so errors holds exactly one entry.
        /// </summary>
        public CalcResponse(HttpStatusCode httpStatusCode, string errorMessage)
        {
            this.HttpStatusCode = httpStatusCode;
            this.errors = new List<ErrorMessage>();
            this.errors.Add(new ErrorMessage(errorMessage));
        }

        /// <summary>
        /// A null list is replaced with an empty one, so errors is not null on failure results.
        /// </summary>
        public CalcResponse(HttpStatusCode httpStatusCode, List<ErrorMessage> errorMessages)
        {
            this.HttpStatusCode = httpStatusCode;
            if (errorMessages == null)
                errorMessages = new List<ErrorMessage>();

            this.errors = errorMessages;
        }

        /// <summary>
        /// The success path sets OK and leaves errors null.
        /// </summary>
        public CalcResponse(Invoice invoice)
        {
            this.HttpStatusCode = HttpStatusCode.OK;
            this.invoice = invoice;
        }
    }
}
