/*
 * Two text helpers: one splits characters into fixed-size groups, the other forwards accent
 * removal to StringTools.
 */
using System.Text;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class TextTools
    {
        /// <summary>
        /// Inserts value after every interval characters: ("12345678", 4, ' ') gives "1234 5678".
        /// </summary>
        public static string InsertValueInterval(string text, int interval, char value)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // A separator goes before each character whose index is a multiple of interval,
                // never first or last: 8 characters at interval 4 gain one.
                if (i > 0 && i % interval == 0)
                    result.Append(value);
                result.Append(text[i]);
            }
            return result.ToString();
        }

        public static string RemoveDiacritics(string text)
        {
            return StringTools.RemoveDiacritics(text);
        }
    }
}
