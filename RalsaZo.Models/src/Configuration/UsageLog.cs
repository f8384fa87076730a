/*
 * One log entry for a request or event: level, type, message, exception, stack trace, timing, and
 * request details such as URL, verb, IP, status code, install and user.
 */
using System;

namespace RalsaZo.Models.Configuration
{
    public class UsageLog
    {
        public string MessageLogID { get; set; }
        public DateTime DateCreated { get; set; }
        public string Level { get; set; }
        public string MessageType { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
        public string Details { get; set; }
        public string Method { get; set; }
        public string StackTrace { get; set; }
        /// <summary>
        /// Nullable, so entries without a measured time carry null; the unit is not fixed here.
        /// </summary>
        public long? ElapsedTime { get; set; }
        public string RequestID { get; set; }
        public string Url { get; set; }
        public string HttpVerb { get; set; }
        public string Ip { get; set; }
        /// <summary>
        /// Stored as a string, not a number, like most of the request fields here.
        /// </summary>
        public string HttpStatusCode { get; set; }
        public int? InstallID { get; set; }
        public string MachineName { get; set; }
        public string Browser { get; set; }
        public string Origin { get; set; }
        public string Device { get; set; }
        public string Domain { get; set; }
        public string User { get; set; }
    }
}
