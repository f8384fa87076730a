/*
 * Links a user to an event by ID and records whether the user confirmed.
 */
namespace RalsaZo.Models.WorkOrder
{
    public class ScheduleEventGuest
    {
        public bool Confirmed { get; set; }
        public int EventID { get; set; }
        public int UserID { get; set; }
    }
}
