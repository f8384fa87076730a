/*
 * Holds one calendar entry: its ID, the owning user's ID and name, a title, optional start and end
 * times, all-day and editable flags, a color code, and two guest lists, one of users and one of
 * clients. It has no behavior.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.WorkOrder
{
    public class Agenda
    {
        public int AgendaID { get; set; }
        public List<ScheduleEventGuestClient> GuestClientList { get; set; }
        public List<ScheduleEventGuest> GuestList { get; set; }
        public int? UserID { get; set; }
        public string UserName { get; set; }
        public string Title { get; set; }
        public System.DateTime? Start { get; set; }
        public System.DateTime? End { get; set; }
        public bool AllDay { get; set; }
        public bool Editable { get; set; }
        public string ColorCode { get; set; }
    }
}
