/*
 * An in-app message with a string ID, a read flag, a creation time, message and body text, and a
 * link title and URL.
 */
using System;
namespace RalsaZo.Models.General.InternalMessages
{
    public class InternalMessage
    {
        public bool Read { get; set; }
        public string ID { get; set; }
        public DateTime Create { get; set; }
        public string LinkTitle { get; set; }
        public string LinkUrl { get; set; }
        public string Message { get; set; }
        public string Body { get; set; }
    }
}
