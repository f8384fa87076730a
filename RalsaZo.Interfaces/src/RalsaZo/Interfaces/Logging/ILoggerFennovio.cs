/*
 * Declares one logging operation per kind of entry: request start and end, free messages, errors,
 * events, database executions, bug reports, and cache reads and writes.
 */
using System;
using System.Reflection;

namespace RalsaZo.Interfaces.Logging
{
    /// <summary>
    /// Logging contract keyed by request context; every method takes a RequestInfoFennovio so
    /// entries share environment, installation and request fields.
    /// </summary>
    public interface ILoggerFennovio
    {
        void WriteRequestLog(RequestInfoFennovio requestInfoFennovio, string details = null);
        /// <summary>
        /// Timing and status are nullable, so a request's end can be logged even when neither was
        /// captured.
        /// </summary>
        void WriteRequestEndLog(RequestInfoFennovio requestInfoFennovio, long? elapsedTime, int? httpStatusCode, string details = null);
        void WriteMessage(RequestInfoFennovio requestInfoFennovio, string message, string details, MethodBase method, long? elapsedTime = null);
        /// <summary>
        /// Differs from WriteMessage only by also taking the Exception itself.
        /// </summary>
        void WriteError(RequestInfoFennovio requestInfoFennovio, Exception exception, string message, string details, MethodBase method, long? elapsedTime = null);

        /// <summary>
        /// Here and in the cache methods only the context and message are required; details and
        /// method default to null.
        /// </summary>
        void WriteEvent(RequestInfoFennovio requestInfoFennovio, string message, string details = null, MethodBase method = null, long? elapsedTime = null);
        void WriteDbExecution(RequestInfoFennovio requestInfoFennovio, string message, string details, MethodBase method, long? elapsedTime = null);
        /// <summary>
        /// The only entry that takes neither a MethodBase nor an elapsed time.
        /// </summary>
        void WriteBugReport(RequestInfoFennovio requestInfoFennovio, string message, string details);
        void WriteCacheGet(RequestInfoFennovio requestInfoFennovio, string message, string details = null, MethodBase method = null, long? elapsedTime = null);
        void WriteCacheSet(RequestInfoFennovio requestInfoFennovio, string message, string details = null, MethodBase method = null, long? elapsedTime = null);
    }
}
