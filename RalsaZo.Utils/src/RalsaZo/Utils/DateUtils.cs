/*
 * Small date helpers: they pick the earlier of two optional dates, convert to Unix-epoch
 * milliseconds, parse month-first date strings, name months, and step forward over weekdays.
 */
using System;

namespace RalsaZo.Utils
{
    public static class DateUtils
    {
        /// <summary>
        /// If only one of the two values is present, that value is returned.
        /// </summary>
        public static DateTime? MinDate(DateTime? date1, DateTime? date2)
        {
            // When both values are null, null is returned.
            if (!date2.HasValue) { return date1; }
            if (date2.HasValue && !date1.HasValue) { return date2; }
            return (date1.Value < date2.Value ? date1 : date2);
        }

        public static DateTime? MinDate(DateTime date1, DateTime? date2)
        {
            if (!date2.HasValue) { return date1; }
            return (date1 < date2.Value ? date1 : date2);
        }

        /// <summary>
        /// Subtract ignores DateTimeKind, so a Local value is measured as if it were UTC. For
        /// example, 1970-01-02 00:00 gives 86400000. Fractions of a millisecond are truncated.
        /// </summary>
        public static long GetJavascriptTimestamp(System.DateTime date)
        {
            var result = date.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            return (long)result.TotalMilliseconds;
        }

        /// <summary>
        /// Expects the first 10 characters to be month-first with / or - separators, optionally
        /// followed by a space and hours, minutes and seconds. Time parts are zero-padded, so 9:5:7
        /// becomes 09:05:07. A time with only two parts leaves a trailing colon and fails
        /// ParseExact.
        /// </summary>
        public static DateTime? BuildDateTimeParameter(object dateTimeValue)
        {
            if (string.IsNullOrEmpty(dateTimeValue.ToString())) { return null; }

            var hasTime = dateTimeValue.ToString().Contains(":");
            var date = "";
            var time = "";
            date = dateTimeValue.ToString().Substring(0, 10);

            if (hasTime)
            {
                time = " ";
                string[] timeParams = dateTimeValue.ToString().Split(' ')[1].Split(':');
                for (int i = 0; i < timeParams.Length; i++)
                {
                    time += timeParams[i].PadLeft(2, '0') + (i < 2 ? ":" : "");
                }
            }

            return System.DateTime.ParseExact(date + time, "MM" + (date.Contains("-") ? "-" : "/") + "dd" + (date.Contains("-") ? "-" : "/") + "yyyy" + (hasTime ? " HH:mm:ss" : ""), null);
        }

        public static string GetMonthFullname(int month)
        {
            if ((month < 1) || (month > 12))
            {
                throw new ArgumentOutOfRangeException("Mês inválido");
            }
            else
            {
                return new string[]
                {
                    "",
                    "Janeiro",
                    "Fevereiro",
                    "Março",
                    "Abril",
                    "Maio",
                    "Junho",
                    "Julho",
                    "Agosto",
                    "Setembro",
                    "Outubro",
                    "Novembro",
                    "Dezembro"
                }[month];
            }
        }

        /// <summary>
        /// Moves forward the given number of weekdays. Saturdays and Sundays step the date but do
        /// not count, because i is decremented. For example, a Friday plus 1 gives the next Monday.
        /// Zero or a negative count returns the input unchanged.
        /// </summary>
        public static DateTime GetNextDaysUseful(DateTime dateTime, int day)
        {
            DateTime newDate = dateTime;

            for (int i = 0; i < day; i++)
            {
                newDate = newDate.AddDays(1);

                var dayOfWeek = newDate.DayOfWeek;
                if ((dayOfWeek == DayOfWeek.Sunday) || (dayOfWeek == DayOfWeek.Saturday))
                {
                    i--;
                }
            }

            return newDate;
        }
    }
}
