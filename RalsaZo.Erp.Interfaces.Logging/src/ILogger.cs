/*
 * Declares a logger that holds an application name, the current request and maps of connection
 * strings and settings, and writes entries by kind: request start and end, plain messages, errors,
 * events, database runs, bug reports, and cache reads and writes.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace RalsaZo.Erp.Interfaces.Logging;

public interface ILogger
{
    string ApplicationName { get; set; }
    IRequestInfo RequestInfo { get; set; }
    Dictionary<string, string> ConnectionStrings { get; set; }
    Dictionary<string, string> AppSettings { get; set; }

    void WriteRequestLog(IRequestInfo requestInfo, string details = null);
    /// <summary>
    /// Elapsed time and HTTP status are passed apart from requestInfo, because IRequestInfo has
    /// neither field.
    /// </summary>
    void WriteRequestEndLog(IRequestInfo requestInfo, long? elapsedTime, int? httpStatusCode, string details = null);
    void WriteMessage(string message, string details, MethodBase method = null, long? elapsedTime = null);
    void WriteError(Exception exception, string message, string details = null, MethodBase method = null, long? elapsedTime = null);
    void WriteEvent(string message, string details = null, MethodBase method = null, long? elapsedTime = null);
    /// <summary>
    /// Both details and method must be passed here, though either may be null; WriteBugReport takes
    /// no method or timing at all.
    /// </summary>
    void WriteDbExecution(string message, string details, MethodBase method, long? elapsedTime = null);
    void WriteBugReport(string message, string details);
    void WriteCacheGet(string message, string details = null, MethodBase method = null, long? elapsedTime = null);
    void WriteCacheSet(string message, string details = null, MethodBase method = null, long? elapsedTime = null);
}
