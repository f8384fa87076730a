/*
 * Returns the result of importing invoice XML: the invoice, messages and queue details.
 */
#region Usings



#endregion

namespace RalsaZo.Models.Fiscal
{
    public class ResponseImportInvoiceXML
    {
        #region Properties

        public Invoice Item { get; set; }

        public string Message { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// When true, QueueOperationTicket identifies the queued import.
        /// </summary>
        public bool IsImportByQueue { get; set; }

        public string QueueOperationTicket { get; set; }

        #endregion
    }
}
