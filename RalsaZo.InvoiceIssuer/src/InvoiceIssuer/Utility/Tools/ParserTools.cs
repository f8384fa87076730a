using System;
using System.Text;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class ParserTools
    {
        /// <summary>
        /// Decodes Base64 text as UTF-8; with throwOnError false, text that is not Base64 comes
        /// back unchanged.
        /// </summary>
        public static string FromBase64(string text, bool throwOnError = true)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(text));
            }
            catch (FormatException)
            {
                if (throwOnError) throw;
                return text;
            }
        }
    }
}
