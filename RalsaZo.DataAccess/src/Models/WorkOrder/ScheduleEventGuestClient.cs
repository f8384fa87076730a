/*
 * Links a client to an event by ID and carries the client's name and email, plus a confirmation
 * flag and a cancellation flag.
 */
namespace RalsaZo.Models.WorkOrder
{
    public class ScheduleEventGuestClient
    {
        public int ClientID { get; set; }
        public bool Confirmed { get; set; }
        public string Email { get; set; }
        public int EventID { get; set; }
        public bool IsCanceled { get; set; }
        public string ClientName { get; set; }
    }
}
