/*
 * Declares the Format values a caller passes to LogDebug with a file name and content.
 */
namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class LogTools
    {
        public enum Format
        {
            Text,
            Xml,
            Soap,
            Json,
        }

        public static void LogDebug(Format format, string fileName, string content)
        {
        }
    }
}
