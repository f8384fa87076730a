/*
 * Shapes for a calendar event-list response: list metadata, default reminders as untyped objects,
 * a next sync token and the event items; Start and End each hold a date as a plain, unparsed
 * string.
 */
namespace RalsaZo.Models.Partners.Google
{
    using System;
    using System.Collections.Generic;

    public class CalendarEvents
    {
        public string kind { get; set; }
        public string etag { get; set; }
        public string summary { get; set; }
        public DateTime updated { get; set; }
        public string timeZone { get; set; }
        public string accessRole { get; set; }
        public List<object> defaultReminders { get; set; }
        public string nextSyncToken { get; set; }
        public List<Item> items { get; set; }
    }
    public class Start
    {
        public string date { get; set; }
    }

    public class End
    {
        public string date { get; set; }
    }
}
