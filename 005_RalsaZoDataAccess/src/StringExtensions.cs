namespace RalsaZo.DataAccess
{
    internal static class StringExtensions
    {
        public static string RemoveSpaces(this string text)
        {
            return text?.Replace(" ", string.Empty);
        }

        public static string GetNumericCharacters(this string text)
        {
            return RalsaZo.Library.Text.GetNumericCharacters(text);
        }

        public static string OnlyNumbers(this string text)
        {
            return RalsaZo.Library.Text.GetNumericCharacters(text);
        }

        public static string GetBase64QRcode(this string text)
        {
            return RalsaZo.Utils.BarcodeHelper.GetBase64QRcode(text);
        }

        public static long? ToInt64Nullable(this string text)
        {
            return RalsaZo.Library.Parser.ToInt64Nullable(text);
        }
    }
}
