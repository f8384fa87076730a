/*
 * Log entry with a string ID, creation time, application and install IDs, a type ID, request
 * context (url, IP, browser, method), message, details and an optional elapsed time.
 */
using System;

namespace RalsaZo.Models.General
{
    public class MessageLog
    {
        public string ID { get; set; }
        public DateTime Created { get; set; }
        public int ApplicationID { get; set; }
        public int InstallID { get; set; }
        public int MessageLogTypeID { get; set; }
        public string Url { get; set; }
        public string IP { get; set; }
        public string Browser { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
        public string Method { get; set; }
        /// <summary>
        /// long and nullable, unlike the int? ElapsedTime in LogRequestApiError.
        /// </summary>
        public long? ElapsedTime { get; set; }
    }
}
