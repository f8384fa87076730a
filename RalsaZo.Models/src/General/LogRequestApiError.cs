/*
 * Record of a failed API request, keyed by a string ID: which install, application and optional
 * user made it, the url, IP and browser, and the status code, elapsed time, request length and
 * error message.
 */
using System;

namespace RalsaZo.Models.General
{
    public class LogRequestApiError
    {
        /// <summary>
        /// Parameterless form lets serializers and object initialisers fill the record property by
        /// property.
        /// </summary>
        public LogRequestApiError() { }

        /// <summary>
        /// Copies each argument to the property of the same name; nothing is checked, so null
        /// strings and null optional ints are stored as given.
        /// </summary>
        public LogRequestApiError(
          string logRequestApiErrorID,
          DateTime date,
          int installID,
          int applicationID,
          int? userID,
          string url,
          string ip,
          string browser,
          int? statusCode,
          int? elapsedTime,
          int? requestLength,
          string errorMessage)
        {
            this.LogRequestApiErrorID = logRequestApiErrorID;
            this.Date = date;
            this.InstallID = installID;
            this.ApplicationID = applicationID;
            this.UserID = userID;
            this.Url = url;
            this.Ip = ip;
            this.Browser = browser;
            this.StatusCode = statusCode;
            this.ElapsedTime = elapsedTime;
            this.RequestLength = requestLength;
            this.ErrorMessage = errorMessage;
        }

        public string LogRequestApiErrorID { get; set; }

        public DateTime Date { get; set; }

        public int InstallID { get; set; }

        public int ApplicationID { get; set; }

        /// <summary>
        /// UserID, StatusCode, ElapsedTime and RequestLength are nullable, so a record can be kept
        /// without them.
        /// </summary>
        public int? UserID { get; set; }

        public string Url { get; set; }

        public string Ip { get; set; }

        public string Browser { get; set; }

        public int? StatusCode { get; set; }

        public int? ElapsedTime { get; set; }

        public int? RequestLength { get; set; }

        public string ErrorMessage { get; set; }
    }
}
