namespace RalsaZo.Utils
{
    /// <summary>
    /// JsonHelper in the extension form the business classes call it in.
    /// </summary>
    public static class JsonExtensions
    {
        public static string Serialize<T>(this T value, bool ignoreNull = false, bool ignoreIgnoreAttribute = false, bool escapeUnicode = false)
        {
            return JsonHelper.Serialize(value, ignoreNull, ignoreIgnoreAttribute, escapeUnicode);
        }

        public static T Deserialize<T>(this string json)
        {
            return JsonHelper.Deserialize<T>(json);
        }
    }
}
