using CyraRel.Utils;
using RalsaZo.Erp.Interfaces.Logging;
using System;
using System.Collections.Generic;

namespace CyraRel.Logging
{
    #region Logger

    /// <summary>
    /// Adapts the ERP logging interface onto Log.SaveLog. Only WriteError, WriteEvent and
    /// WriteMessage reach the log; every other member is a no-op, and elapsedTime is never passed
    /// on by any method.
    /// </summary>
    public class Logger : ILogger
    {
        /// <summary>
        /// The connection strings
        /// </summary>
        public Dictionary<string, string> ConnectionStrings { get; set; }
        /// <summary>
        /// The application settings
        /// </summary>
        public Dictionary<string, string> AppSettings { get; set; }
        /// <summary>
        /// The name of the application
        /// </summary>
        public string ApplicationName { get; set; }
        /// <summary>
        /// The request information
        /// </summary>
        public IRequestInfo RequestInfo { get; set; }

        /// <summary>
        /// Writes the database execution.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteDbExecution(string message, string details, System.Reflection.MethodBase method, long? elapsedTime = null)
        {
        }

        /// <summary>
        /// Writes the error.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteError(Exception exception, string message, string details, System.Reflection.MethodBase method, long? elapsedTime = null)
        {
            // The "(!) ERROR: " prefix is the only marker that separates error entries from
            // ordinary ones. For example, message "timeout" is stored as "(!) ERROR: timeout",
            // with the exception attached.
            Log.SaveLog(string.Format("(!) ERROR: {0}", message), exception, method, details);
        }

        /// <summary>
        /// Writes the event.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteEvent(string message, string details = null, System.Reflection.MethodBase method = null, long? elapsedTime = null)
        {
            // Events go through the same call as messages with a null exception, so in the log an
            // event and a message with the same text look identical.
            Log.SaveLog(message, null, method, details);
        }

        /// <summary>
        /// Writes the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteMessage(string message, string details, System.Reflection.MethodBase method, long? elapsedTime = null)
        {
            // Same call as WriteEvent. The two write paths differ only in which optional
            // parameters callers may leave out.
            Log.SaveLog(message, null, method, details);
        }

        /// <summary>
        /// Writes the request end log.
        /// </summary>
        /// <param name="requestInfo">The request information.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        /// <param name="httpStatusCode">The HTTP status code.</param>
        /// <param name="details">The details.</param>
        public void WriteRequestEndLog(IRequestInfo requestInfo, long? elapsedTime, int? httpStatusCode, string details = null)
        {
        }

        /// <summary>
        /// Writes the request log.
        /// </summary>
        /// <param name="requestInfo">The request information.</param>
        /// <param name="details">The details.</param>
        public void WriteRequestLog(IRequestInfo requestInfo, string details = null)
        {
        }

        /// <summary>
        /// Writes the cache get.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteCacheGet(string message, string details = null, System.Reflection.MethodBase method = null, long? elapsedTime = null)
        {
        }

        /// <summary>
        /// Writes the cache set.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteCacheSet(string message, string details = null, System.Reflection.MethodBase method = null, long? elapsedTime = null)
        {
        }

        /// <summary>
        /// Writes the bug report.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        public void WriteBugReport(string message, string details)
        {
        }

        #endregion
    }

    #region LoggerInvoiceIssuer

    /// <summary>
    /// Mirrors Logger for the invoice-issuer ILogger, which is a different type in another
    /// namespace. A single class would have to implement both interfaces. Keep the behaviour of the
    /// two classes in step when one changes.
    /// </summary>
    public class LoggerInvoiceIssuer : RalsaZo.Interfaces.Logging.ILogger, RalsaZo.Interfaces.Logging.ILoggerFennovio
    {
        // The invoice issuer (RalsaZo.InvoiceIssuer) logs through ILoggerFennovio: the same entries, the request context aside.
        void RalsaZo.Interfaces.Logging.ILoggerFennovio.WriteRequestLog(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, string details) { }
        void RalsaZo.Interfaces.Logging.ILoggerFennovio.WriteRequestEndLog(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, long? elapsedTime, int? httpStatusCode, string details) { }
        void RalsaZo.Interfaces.Logging.ILoggerFennovio.WriteMessage(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, string message, string details, System.Reflection.MethodBase method, long? elapsedTime) => WriteMessage(message, details, method, elapsedTime);
        void RalsaZo.Interfaces.Logging.ILoggerFennovio.WriteError(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, Exception exception, string message, string details, System.Reflection.MethodBase method, long? elapsedTime) => WriteError(exception, message, details, method, elapsedTime);
        void RalsaZo.Interfaces.Logging.ILoggerFennovio.WriteEvent(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, string message, string details, System.Reflection.MethodBase method, long? elapsedTime) => WriteEvent(message, details, method, elapsedTime);
        void RalsaZo.Interfaces.Logging.ILoggerFennovio.WriteDbExecution(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, string message, string details, System.Reflection.MethodBase method, long? elapsedTime) { }
        void RalsaZo.Interfaces.Logging.ILoggerFennovio.WriteBugReport(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, string message, string details) { }
        void RalsaZo.Interfaces.Logging.ILoggerFennovio.WriteCacheGet(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, string message, string details, System.Reflection.MethodBase method, long? elapsedTime) { }
        void RalsaZo.Interfaces.Logging.ILoggerFennovio.WriteCacheSet(RalsaZo.Interfaces.Logging.RequestInfoFennovio requestInfoFennovio, string message, string details, System.Reflection.MethodBase method, long? elapsedTime) { }

        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        /// <value>
        /// The name of the application.
        /// </value>
        public string ApplicationName { get; set; }
        /// <summary>
        /// Gets or sets the request information.
        /// </summary>
        /// <value>
        /// The request information.
        /// </value>
        public RalsaZo.Interfaces.Logging.IRequestInfo RequestInfo { get; set; }

        /// <summary>
        /// Writes the database execution.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteDbExecution(string message, string details, System.Reflection.MethodBase method, long? elapsedTime = null)
        {
        }

        /// <summary>
        /// Writes the error.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteError(Exception exception, string message, string details, System.Reflection.MethodBase method, long? elapsedTime = null)
        {
            // Same error prefix as Logger.WriteError, so entries from both loggers read alike in
            // the shared log.
            Log.SaveLog(string.Format("(!) ERROR: {0}", message), exception, method, details);
        }

        /// <summary>
        /// Writes the event.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteEvent(string message, string details = null, System.Reflection.MethodBase method = null, long? elapsedTime = null)
        {
            // Event with a null exception, written just like Logger.WriteEvent.
            Log.SaveLog(message, null, method, details);
        }

        /// <summary>
        /// Writes the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteMessage(string message, string details, System.Reflection.MethodBase method, long? elapsedTime = null)
        {
            // Message with a null exception, written just like Logger.WriteMessage.
            Log.SaveLog(message, null, method, details);
        }

        /// <summary>
        /// Writes the request end log.
        /// </summary>
        /// <param name="requestInfo">The request information.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        /// <param name="httpStatusCode">The HTTP status code.</param>
        /// <param name="details">The details.</param>
        public void WriteRequestEndLog(RalsaZo.Interfaces.Logging.IRequestInfo requestInfo, long? elapsedTime, int? httpStatusCode, string details = null)
        {
        }

        /// <summary>
        /// Writes the request log.
        /// </summary>
        /// <param name="requestInfo">The request information.</param>
        /// <param name="details">The details.</param>
        public void WriteRequestLog(RalsaZo.Interfaces.Logging.IRequestInfo requestInfo, string details = null)
        {
        }

        /// <summary>
        /// Writes the cache get.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteCacheGet(string message, string details = null, System.Reflection.MethodBase method = null, long? elapsedTime = null)
        {
        }

        /// <summary>
        /// Writes the cache set.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        /// <param name="method">The method.</param>
        /// <param name="elapsedTime">The elapsed time.</param>
        public void WriteCacheSet(string message, string details = null, System.Reflection.MethodBase method = null, long? elapsedTime = null)
        {
        }

        /// <summary>
        /// Writes the bug report.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="details">The details.</param>
        public void WriteBugReport(string message, string details)
        {
        }
    }

    #endregion
}
