/*
 * Holds one advertising display log record, and a key with an optional date for display history.
 */
using System;

namespace RalsaZo.Models.Advertising
{
    public class AdvertiseLog
    {
        public DateTime Date { get; set; }
        public string Url { get; set; }
        public string Campaign { get; set; }
        public string Creative { get; set; }
        public string Page { get; set; }
        public string Ip { get; set; }
        public string Browser { get; set; }
        public string Zipcode { get; set; }
    }

    public class DisplayHistory
    {
        public string Key { get; set; }
        /// <summary>
        /// Date is nullable, so a history entry can carry a key and no date.
        /// </summary>
        public DateTime? Date { get; set; }
    }
}
