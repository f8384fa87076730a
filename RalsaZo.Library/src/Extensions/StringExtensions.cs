namespace RalsaZo.Library.Extensions
{
    public static class StringExtensions
    {
        public static string RemoveSpecialCharacters(this string text)
        {
            return Text.RemoveSpecialCharacters(text);
        }
    }
}
