/*
 * A log entry for one email of an install: recipient, type, message and log texts, a success flag,
 * and start, end and send times.
 */
using System;

namespace RalsaZo.Models.EmailSubscriber
{
    public class EmailLog
    {
        public string EmailTo { get; set; }
        public int EmailTypeID { get; set; }
        public DateTime EndDate { get; set; }
        public int InstallID { get; set; }
        public string Log { get; set; }
        public string Message { get; set; }
        public DateTime SendDate { get; set; }
        public DateTime StartDate { get; set; }
        public bool Success { get; set; }
    }
}
