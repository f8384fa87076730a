/*
 * Keeps on/off flags, a time window and weekdays as strings, and a down-time message; nothing here
 * parses the times or decides between is24hx7 and the window.
 */
namespace RalsaZo.Models.Partners.Marvin
{
    public class MarvinGlobalConfiguration
    {
        public int? ExtendedDueDateDays { get; set; }
        public bool isMarvinEnabled { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Weekdays { get; set; }
        public string DownTimeMessage { get; set; }
        public bool is24hx7 { get; set; }
    }
}
