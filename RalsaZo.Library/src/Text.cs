/*
 * Static string helpers for cleaning and reshaping text: pulling out digits, truncating, turning
 * control and whitespace characters into spaces, stripping accents, filtering characters and
 * escaping text for URLs. RemoveSpecialCharacters and FormatTextForUrl call RemoveDiacritics first
 * when asked, so accents are removed before filtering or escaping. Every method returns a null
 * input unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace RalsaZo.Library
{
    public static class Text
    {
        public static string GetNumericCharacters(string text)
        {
            if (text == null)
                return null;
            // Keeps each character that char.IsDigit accepts, in order, so "(11) 3456-7890"
            // becomes "1134567890"; text with no digits gives an empty string, not null.
            return new string(text.Where(char.IsDigit).ToArray());
        }

        public static string MaxLength(this string text, int length)
        {
            // A string already within length comes back as the same instance; a longer one keeps
            // its first length characters, so "abcdef" with 3 gives "abc".
            if (text == null || text.Length <= length)
                return text;
            return text.Substring(0, length);
        }

        public static string RemoveNonVisibleCharacters(string text)
        {
            if (text == null)
                return null;
            // Control and whitespace characters (tabs, line breaks, non-breaking spaces) first
            // become a plain space so words stay apart. The filter then drops invisible format
            // characters such as zero-width joiners. Spaces are not collapsed, so "a\r\nb" becomes
            // "a  b".
            return new string(text.Select(c => char.IsControl(c) || char.IsWhiteSpace(c) ? ' ' : c)
                .Where(c => c == ' ' || !char.IsControl(c) && char.GetUnicodeCategory(c) != UnicodeCategory.Format).ToArray());
        }

        public static string RemoveDiacritics(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var builder = new StringBuilder();
            // FormD splits an accented letter into its base letter plus combining marks, so "ã"
            // becomes "a" followed by a nonspacing tilde that the loop drops.
            foreach (char c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    builder.Append(c);
            }
            // Recomposing with FormC joins back any decomposed sequences whose marks were not
            // nonspacing and so were kept.
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Keeps letters, digits and spaces. Dashes, dots and commas, line breaks and accents stay
        /// unless their flag asks to remove them; the characters in neverRemove always stay.
        /// </summary>
        public static string RemoveSpecialCharacters(string text, bool removeAccents = true, bool removeLineEnter = true, bool removeDash = true, bool removeDotComa = true, string neverRemove = "")
        {
            if (string.IsNullOrEmpty(text))
                return text;
            if (removeAccents)
                text = RemoveDiacritics(text);
            var builder = new StringBuilder();
            foreach (char c in text)
            {
                // With the defaults only letters, digits and spaces survive, so "Av. São João, 10"
                // becomes "Av Sao Joao 10".
                bool keep = char.IsLetterOrDigit(c) || c == ' '
                    || (!removeDash && c == '-')
                    || (!removeDotComa && (c == '.' || c == ','))
                    || (!removeLineEnter && (c == '\r' || c == '\n'))
                    || (neverRemove != null && neverRemove.IndexOf(c) >= 0);
                if (keep)
                    builder.Append(c);
            }
            return builder.ToString();
        }

        public static string FormatTextForUrl(string text, bool removeAccents)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            if (removeAccents)
                text = RemoveDiacritics(text);
            // EscapeDataString percent-encodes spaces and reserved characters, so "São Paulo" with
            // removeAccents gives "Sao%20Paulo".
            return Uri.EscapeDataString(text);
        }
    }
}
