/*
 * Shape of one log record: message data plus request, HTTP, machine and invoice context, all of it
 * settable.
 */
using System;

namespace RalsaZo.Interfaces.Logging
{
    public interface ILog
    {
        string Application { get; set; }
        string MessageType { get; set; }
        string Message { get; set; }
        string Exception { get; set; }
        string Details { get; set; }
        string Method { get; set; }
        string StackTrace { get; set; }
        long? ElapsedTime { get; set; }
        string RequestID { get; set; }
        string Url { get; set; }
        string HttpVerb { get; set; }
        string Ip { get; set; }
        int? HttpStatusCode { get; set; }
        int? InstallID { get; set; }
        string MachineName { get; set; }
        string InvoiceSerie { get; set; }
        long? InvoiceNumber { get; set; }

        #region Methods
        /// <summary>
        /// GetMessageTemplate returns a string and GetLogValues returns an object array, so a
        /// record can be written as a template with separate argument values.
        /// </summary>
        string GetMessageTemplate();

        object[] GetLogValues();
        #endregion Methods
    }
}
