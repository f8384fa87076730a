using System;
using System.Globalization;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    /// <summary>
    /// Number formats of the fiscal layouts: fixed decimals with a dot (XML), with a comma (print),
    /// and zero-padded integers.
    /// </summary>
    public static class NumericTools
    {
        private static readonly CultureInfo Brazil = new CultureInfo("pt-BR");

        /// <summary>
        /// Rounds to decimals places and writes them with a dot; length is the field's total size
        /// and is not enforced.
        /// </summary>
        public static string FormatDecimalEN(this double value, int length = 15, int decimals = 2)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        public static string FormatDecimalPtBr(this double value, int length, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals, Brazil);
        }

        /// <summary>
        /// Pads with zeros on the left to length: 5 with length 2 gives "05".
        /// </summary>
        public static string FormatLength(this int value, int length)
        {
            return FormatLength((long)value, length);
        }

        public static string FormatLength(this long value, int length)
        {
            return value.ToString(CultureInfo.InvariantCulture).PadLeft(length, '0');
        }

        /// <summary>
        /// Money in the Brazilian form: 1234.5 gives "1.234,50".
        /// </summary>
        public static string FormatMoney(this double value)
        {
            return value.ToString("N2", Brazil);
        }
    }
}
