/*
 * One tracking event, held as an event ID and its description text.
 */
namespace RalsaZo.Models.Carrier
{
    public class TrackingOccurrence
    {
        public string TrackingOccurrenceEventDescription { get; set; }
        public int TrackingOccurrenceEventId { get; set; }
    }
}
