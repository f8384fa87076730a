/*
 * Declares the accessors each provider's transaction data must implement, plus parsing helpers for
 * turning raw string fields into numbers and dates.
 */
using System;
using System.Globalization;

namespace RalsaZo.Library.TEF.Models
{
    public abstract class TEFData
    {
        public abstract TEFTypeEnum GetTEFProvider();
        public abstract string GetProvider();
        public abstract string GetNSU();
        public abstract string GetNSUHost();
        public abstract decimal GetValue();
        public abstract DateTime GetTransactionDateTime();
        public abstract string GetMerchantID();
        public abstract string GetAuthCode();
        public abstract string GetCardBrand();
        public abstract string GetCardType();
        public abstract string GetFinancingType();
        public abstract string GetTerminalID();
        public abstract string GetProductName();

        /// <summary>
        /// Returns defaultValue whenever TryParse fails, which covers null, empty, non-numeric or
        /// out-of-range text; for example, "abc" gives 0.
        /// </summary>
        internal int ReturnParsedInt(string value, int defaultValue = 0) { return int.TryParse(value, out int result) ? result : defaultValue; }
        /// <summary>
        /// Uses the current culture, so "1,50" may parse as 1.50 or fail, depending on the
        /// machine's decimal separator.
        /// </summary>
        internal decimal ReturnParsedDecimal(string value, decimal defaultValue = 0) { return decimal.TryParse(value, out decimal result) ? result : defaultValue; }
        /// <summary>
        /// Unlike the two helpers above, this one has no fallback: it throws if value is null or
        /// does not match format exactly.
        /// </summary>
        internal DateTime ReturnParsedDateTime(string value, string format) { return DateTime.ParseExact(value, format, CultureInfo.InvariantCulture); }
    }
}
