/*
 * The integer and decimal conversions, and the numeric case of ToBool, all go through
 * ToDecimalNullable, so they share its culture rules. The non-nullable forms turn null into 0,
 * false or DateTime.MinValue. Dates try pt-BR before the invariant culture, and the Base64 pair
 * works on UTF-8 text.
 */
using System;
using System.Globalization;
using System.Text;

namespace RalsaZo.Library
{
    /// <summary>
    /// Lenient conversions: empty or unreadable values give 0, false or null instead of throwing.
    /// Numbers are read in the invariant culture and, failing that, in pt-BR ("1.234,56").
    /// </summary>
    public static class Parser
    {
        private static readonly CultureInfo Brazil = new CultureInfo("pt-BR");

        public static int ToInt32(this object value)
        {
            return ToInt32Nullable(value) ?? 0;
        }

        public static int ToInt32(object value, int defaultValue)
        {
            return ToInt32Nullable(value) ?? defaultValue;
        }

        public static int? ToInt32Nullable(object value)
        {
            decimal? number = ToDecimalNullable(value);
            // Checked before the cast, which would throw for decimals outside the int range. Such
            // values become null, so ToInt32 gives 0. The cast truncates: "3,9" gives 3.
            if (number == null || number > int.MaxValue || number < int.MinValue)
                return null;
            return (int)number.Value;
        }

        public static long ToInt64(object value)
        {
            return ToInt64Nullable(value) ?? 0;
        }

        public static long? ToInt64Nullable(object value)
        {
            decimal? number = ToDecimalNullable(value);
            if (number == null || number > long.MaxValue || number < long.MinValue)
                return null;
            return (long)number.Value;
        }

        public static decimal ToDecimal(object value)
        {
            return ToDecimalNullable(value) ?? 0;
        }

        private static decimal? ToDecimalNullable(object value)
        {
            if (value == null || value is DBNull)
                return null;
            // Numeric and other IConvertible values skip text parsing. Strings and chars are kept
            // out because they need culture handling or can't be converted. A value that Convert
            // rejects, such as a DateTime, gives null.
            if (value is IConvertible && !(value is string || value is char))
            {
                try { return Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
                catch (Exception) { return null; }
            }
            string text = value.ToString().Trim();
            if (text.Length == 0)
                return null;
            decimal result;
            // A comma marks the pt-BR form: "1.234,56".
            if (text.Contains(",") && decimal.TryParse(text, NumberStyles.Number, Brazil, out result))
                return result;
            // Reached for text without a comma, or text that pt-BR rejected. Only this branch
            // allows an exponent, so "1e3" gives 1000, while "1,234" already gave 1.234 above.
            if (decimal.TryParse(text, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out result))
                return result;
            return null;
        }

        public static bool ToBool(object value)
        {
            if (value == null || value is DBNull)
                return false;
            if (value is bool)
                return (bool)value;
            string text = value.ToString().Trim();
            bool result;
            // Accepts "true" and "false" in any letter case.
            if (bool.TryParse(text, out result))
                return result;
            // Numbers count as true unless zero: "0" and "0,0" give false, and "2" gives true.
            decimal? number = ToDecimalNullable(text);
            if (number != null)
                return number.Value != 0;
            text = text.ToUpperInvariant();
            // Any other text, including "N" or "NO", gives false.
            return text == "S" || text == "SIM" || text == "Y" || text == "YES";
        }

        public static DateTime ToDateTime(object value)
        {
            // DateTime.MinValue stands for a missing or unreadable value.
            return ToDateTimeNullable(value) ?? DateTime.MinValue;
        }

        public static DateTime? ToDateTimeNullable(this object value)
        {
            if (value == null || value is DBNull)
                return null;
            if (value is DateTime)
                return (DateTime)value;
            string text = value.ToString().Trim();
            if (text.Length == 0)
                return null;
            DateTime result;
            // pt-BR is tried first, so day-first text is read that way; the invariant culture only
            // sees what pt-BR rejected.
            if (DateTime.TryParse(text, Brazil, DateTimeStyles.None, out result))
                return result;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            return null;
        }

        public static string ToBase64(this string text)
        {
            return text == null ? null : ToBase64(Encoding.UTF8.GetBytes(text));
        }

        public static string ToBase64(byte[] data)
        {
            return data == null ? null : Convert.ToBase64String(data);
        }

        public static string FromBase64(string base64, bool throwException = true)
        {
            if (base64 == null)
                return null;
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
            }
            catch (FormatException)
            {
                if (throwException)
                    throw;
                // With throwException false, bad Base64 gives an empty string, the same result as
                // valid Base64 for empty text.
                return string.Empty;
            }
        }
    }
}
