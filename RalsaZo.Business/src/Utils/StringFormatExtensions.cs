namespace RalsaZo.Utils
{
    /// <summary>
    /// Application.FormatOrEmpty in the extension form the printable builders call it in.
    /// </summary>
    public static class StringFormatExtensions
    {
        public static string FormatOrEmpty(this string value, string template = "")
        {
            return Application.FormatOrEmpty(value, template);
        }
    }
}
