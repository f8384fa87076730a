using System;

namespace RalsaZo.Utils
{
    public static class StringCompareExtensions
    {
        /// <summary>
        /// Ordinal comparison ignoring case; a null text equals only null.
        /// </summary>
        public static bool EqualsIgnoreCase(this string text, string other)
        {
            return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
