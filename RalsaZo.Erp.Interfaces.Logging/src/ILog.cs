/*
 * Declares the fields of one log entry: source and type, message and error text, optional timing,
 * request context and host, plus a message template and its values.
 */
namespace RalsaZo.Erp.Interfaces.Logging;

public interface ILog
{
    string Application { get; set; }
    string MessageType { get; set; }

    // Core details
    string Message { get; set; }
    string Exception { get; set; }
    string Details { get; set; }
    string Method { get; set; }
    string StackTrace { get; set; }

    // Performance tracking
    long? ElapsedTime { get; set; }

    // Request details
    string RequestID { get; set; }
    string Url { get; set; }
    string HttpVerb { get; set; }
    string Ip { get; set; }
    /// <summary>
    /// HttpStatusCode and InstallID are nullable, so an entry can leave them unset, unlike the
    /// plain int InstallID in IRequestInfo.
    /// </summary>
    int? HttpStatusCode { get; set; }
    int? InstallID { get; set; }

    // Metadata
    string MachineName { get; set; }
    string GetMessageTemplate();
    object[] GetLogValues();
}
