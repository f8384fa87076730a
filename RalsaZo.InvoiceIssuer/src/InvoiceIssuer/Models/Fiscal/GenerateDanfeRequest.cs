/*
 * Result of generating a Danfe: either a failure with success false, a status and an error list,
 * or a success with the Danfe text and OK.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    using RalsaZo.InvoiceIssuer.Models.Validation;
    using System.Collections.Generic;
    using System.Net;

    public class GenerateDanfeRequest
    {
        public bool success { get; set; }
        public string danfe { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public List<ErrorMessage> errors { get; set; }

        /// <summary>
        /// Failure with a single message: errors is a new list holding only that message.
        /// </summary>
        public GenerateDanfeRequest(HttpStatusCode httpStatusCode, string errorMessage)
        {
            this.success = false;
            this.HttpStatusCode = httpStatusCode;
            this.errors = new List<ErrorMessage>();
            this.errors.Add(new ErrorMessage(errorMessage));
        }

        /// <summary>
        /// A null list is replaced with an empty one, so errors is not null after this constructor.
        /// </summary>
        public GenerateDanfeRequest(HttpStatusCode httpStatusCode, List<ErrorMessage> errorMessages)
        {
            this.success = false;
            this.HttpStatusCode = httpStatusCode;
            if (errorMessages == null)
                errorMessages = new List<ErrorMessage>();

            this.errors = errorMessages;
        }

        /// <summary>
        /// Success case; errors stays null here, so callers must check success before reading
        /// errors.
        /// </summary>
        public GenerateDanfeRequest(string danfe)
        {
            this.success = true;
            this.HttpStatusCode = HttpStatusCode.OK;
            this.danfe = danfe;
        }
    }
}
