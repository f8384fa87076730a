/*
 * Holds one calendar event: a string id, a title, optional start and end times, all-day, canceled
 * and editable flags, the owner's user ID and name, background, border and text colors, a list of
 * class names, and lists of user and client guests. The property names are lowercase as written,
 * so renaming one changes the member name that any binding sees.
 */
using System.Collections.Generic;
using System;

namespace RalsaZo.Models.WorkOrder
{
    public class ScheduleEvent
    {
        public bool allDay { get; set; }
        public DateTime? end { get; set; }
        public List<ScheduleEventGuestClient> guestClients { get; set; }
        public List<ScheduleEventGuest> guests { get; set; }
        public string id { get; set; }
        public bool isCanceled { get; set; }
        public DateTime? start { get; set; }
        public string title { get; set; }
        public int? userID { get; set; }
        public string userName { get; set; }
        public bool editable { get; set; }
        public string backgroundColor { get; set; }
        public string borderColor { get; set; }
        public string textColor { get; set; }
        public List<string> className { get; set; }
    }
}
