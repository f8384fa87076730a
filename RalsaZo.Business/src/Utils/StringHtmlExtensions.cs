using System.Text.RegularExpressions;

namespace RalsaZo.Utils
{
    public static class StringHtmlExtensions
    {
        /// <summary>
        /// The text without its HTML tags (anything between '&lt;' and '&gt;').
        /// </summary>
        public static string RemoveHtmlTags(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return Regex.Replace(text, "<[^>]*>", string.Empty);
        }
    }
}
