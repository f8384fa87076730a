/*
 * Forwards JSON conversion, Base64 conversion and RC4 encryption to JsonHelper, Parser and
 * RC4Helper, passing each argument through unchanged and returning their results as they are.
 */
using RalsaZo.Library;
using RalsaZo.Library.Security;
using RalsaZo.Utils;

namespace RalsaZo.Common
{
    /// <summary>
    /// The shared helpers under their older names: each hands over to the library's own.
    /// </summary>
    public static class UtilsCommon
    {
        public static T Deserialize<T>(string json)
        {
            return JsonHelper.Deserialize<T>(json);
        }

        /// <summary>
        /// The three flags default to false and reach JsonHelper.Serialize in the same order.
        /// </summary>
        public static string Serialize<T>(T value, bool ignoreNull = false, bool ignoreIgnoreAttribute = false, bool escapeUnicode = false)
        {
            return JsonHelper.Serialize(value, ignoreNull, ignoreIgnoreAttribute, escapeUnicode);
        }

        public static string ToBase64(string text)
        {
            return Parser.ToBase64(text);
        }

        /// <summary>
        /// throwException goes to Parser.FromBase64 as given; what happens on bad input is decided
        /// there.
        /// </summary>
        public static string FromBase64(string base64, bool throwException = true)
        {
            return Parser.FromBase64(base64, throwException);
        }

        /// <summary>
        /// The int key is handed to RC4Helper.Encrypt without conversion.
        /// </summary>
        public static string RC4Encrypt(int key, string text)
        {
            return RC4Helper.Encrypt(key, text);
        }
    }
}
