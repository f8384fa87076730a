using RalsaZo.Models.Common;
using System;

namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    [IgnoreAngularGenerator]
    public class ItemScheduleRequest
    {
        /// <summary>
        /// Upper-cased English day name from System.DayOfWeek, for example "MONDAY".
        /// </summary>
        public string dayOfWeek { get; set; }
        public string beginHour { get; set; }
        public string endHour { get; set; }

        /// <summary>
        /// Only the time of day from startHour and endHour is kept; the date part is always today's
        /// local date when the object is built.
        /// </summary>
        public ItemScheduleRequest(DayOfWeek dayOfWeek, TimeSpan startHour, TimeSpan endHour)
        {
            // Local clock, so the date written into both hours follows the machine's time zone,
            // and so does the offset written after each time.
            var now = DateTime.Now;
            var nowD = new DateTime(now.Year, now.Month, now.Day);

            this.dayOfWeek = dayOfWeek.ToString().ToUpper();
            // The offset text is the machine's local offset for that time; for example
            // 14:30 on 2 March at minus three hours gives "...-03-02T14:30:00.000-0300".
            this.beginHour = FormatLocal(nowD + startHour);
            // A span of 24 hours or more rolls over into the next day's date.
            this.endHour = FormatLocal(nowD + endHour);
        }

        private static string FormatLocal(DateTime value)
        {
            var offset = TimeZoneInfo.Local.GetUtcOffset(value);
            return value.ToString("yyyy-MM-ddTHH:mm:ss.fff") + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm");
        }
    }
}
