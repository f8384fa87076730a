/*
 * Extension-method forms of Text and Parser helpers, so they can be called directly on a string.
 * Only RemoveSpaces does its own work.
 */
namespace RalsaZo.Library.Extensions
{
    public static class StringExtensions
    {
        public static string RemoveSpecialCharacters(this string text)
        {
            return Text.RemoveSpecialCharacters(text);
        }

        public static string RemoveSpecialCharacters(this string text, bool removeAccents, bool removeLineEnter = true, bool removeDash = true, bool removeDotComa = true, string neverRemove = "")
        {
            return Text.RemoveSpecialCharacters(text, removeAccents, removeLineEnter, removeDash, removeDotComa, neverRemove);
        }

        public static string RemoveSpaces(this string text)
        {
            // A null text stays null. Only the plain space character is removed; tabs and line
            // breaks stay.
            return text?.Replace(" ", string.Empty);
        }

        public static string GetNumericCharacters(this string text)
        {
            return Text.GetNumericCharacters(text);
        }

        public static long? ToInt64Nullable(this string text)
        {
            // Goes through Parser's decimal reading, so "12,7" gives 12.
            return Parser.ToInt64Nullable(text);
        }
    }
}
