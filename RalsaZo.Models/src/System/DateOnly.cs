/*
 * Supplies a date-only value type in the System namespace by wrapping a DateTime whose time of day
 * is always midnight. Every way of building one goes through new DateTime(year, month, day) or
 * DateTime.Date. That is why comparison, equality, hashing and the operators can simply delegate
 * to the wrapped DateTime.
 */
using System.Globalization;

namespace System
{
    /// <summary>
    /// A date without time of day (net48 lacks System.DateOnly).
    /// </summary>
    public readonly struct DateOnly : IEquatable<DateOnly>, IComparable<DateOnly>
    {
        /// <summary>
        /// Invariant: TimeOfDay is zero. default(DateOnly) holds DateTime.MinValue, which also
        /// meets it.
        /// </summary>
        private readonly DateTime date;

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a day that does not exist, such as month 2, day
        /// 30.
        /// </summary>
        public DateOnly(int year, int month, int day)
        {
            this.date = new DateTime(year, month, day);
        }

        private DateOnly(DateTime date)
        {
            this.date = date.Date;
        }

        public int Year => this.date.Year;
        public int Month => this.date.Month;
        public int Day => this.date.Day;

        public DateOnly AddDays(int value) => new DateOnly(this.date.AddDays(value));
        /// <summary>
        /// DateTime.AddMonths clamps to the month's end, so 31 January plus one month gives the
        /// last day of February.
        /// </summary>
        public DateOnly AddMonths(int value) => new DateOnly(this.date.AddMonths(value));

        public static bool TryParseExact(string s, string[] formats, IFormatProvider provider, DateTimeStyles style, out DateOnly result)
        {
            // Parsing fails when the text carries a nonzero time: a format with hours that reads
            // 10:30 is rejected, not truncated.
            bool parsed = DateTime.TryParseExact(s, formats, provider, style, out DateTime value) && value.TimeOfDay == TimeSpan.Zero;
            result = parsed ? new DateOnly(value) : default;
            return parsed;
        }

        public int CompareTo(DateOnly other) => this.date.CompareTo(other.date);
        /// <summary>
        /// DateTime equality compares ticks only, so Kind never affects it.
        /// </summary>
        public bool Equals(DateOnly other) => this.date == other.date;
        public override bool Equals(object obj) => obj is DateOnly other && this.Equals(other);
        public override int GetHashCode() => this.date.GetHashCode();
        /// <summary>
        /// Uses the short date pattern of the current culture.
        /// </summary>
        public override string ToString() => this.date.ToString("d");

        public static bool operator ==(DateOnly left, DateOnly right) => left.date == right.date;
        public static bool operator !=(DateOnly left, DateOnly right) => left.date != right.date;
        public static bool operator <(DateOnly left, DateOnly right) => left.date < right.date;
        public static bool operator >(DateOnly left, DateOnly right) => left.date > right.date;
        public static bool operator <=(DateOnly left, DateOnly right) => left.date <= right.date;
        public static bool operator >=(DateOnly left, DateOnly right) => left.date >= right.date;
    }
}
