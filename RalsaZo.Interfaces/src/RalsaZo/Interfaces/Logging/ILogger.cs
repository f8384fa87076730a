/*
 * Logging contract that holds an application name and the current request info, with write methods
 * for request start and end, messages, errors, events, database runs, bug reports and cache reads
 * and writes.
 */
using System;
using System.Reflection;

namespace RalsaZo.Interfaces.Logging
{
    public interface ILogger
    {
        string ApplicationName { get; set; }
        IRequestInfo RequestInfo { get; set; }
        #region Methods
        /// <summary>
        /// Request start and end are separate calls, and only the end call takes elapsed time and
        /// HTTP status, both of them nullable.
        /// </summary>
        void WriteRequestLog(IRequestInfo requestInfo, string details = null);
        void WriteRequestEndLog(IRequestInfo requestInfo, long? elapsedTime, int? httpStatusCode, string details = null);
        void WriteMessage(string message, string details, MethodBase method, long? elapsedTime = null);
        void WriteError(Exception exception, string message, string details, MethodBase method, long? elapsedTime = null);
        void WriteEvent(string message, string details = null, MethodBase method = null, long? elapsedTime = null);
        void WriteDbExecution(string message, string details, MethodBase method, long? elapsedTime = null);
        /// <summary>
        /// WriteBugReport takes only a message and details, and both are required.
        /// </summary>
        void WriteBugReport(string message, string details);
        void WriteCacheGet(string message, string details = null, MethodBase method = null, long? elapsedTime = null);
        void WriteCacheSet(string message, string details = null, MethodBase method = null, long? elapsedTime = null);
        #endregion Methods
    }
}
