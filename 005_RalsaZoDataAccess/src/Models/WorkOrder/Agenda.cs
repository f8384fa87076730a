using System.Collections.Generic;

namespace RalsaZo.Models.WorkOrder
{
    public class Agenda
    {
        public int AgendaID { get; set; }
        public List<ScheduleEventGuestClient> GuestClientList { get; set; }
        public List<ScheduleEventGuest> GuestList { get; set; }
    }
}
