using System;
using System.Security.Cryptography;
using System.Text;

namespace RalsaZo.Utils
{
    public static class CryptographyHelper
    {
        /// <summary>
        /// SHA-256 of the password salted with the user's e-mail (lower case), in hexadecimal.
        /// </summary>
        public static string GetHashedPassword(string email, string password)
        {
            return ComputeSha256Hash((email ?? string.Empty).Trim().ToLowerInvariant() + password);
        }

        public static string ComputeSha256Hash(string text)
        {
            using (var sha = SHA256.Create())
            {
                return ConvertByteArrayToStrHex(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
            }
        }

        /// <summary>
        /// The first eight hexadecimal digits of the text's SHA-256: a short reference to quote.
        /// </summary>
        public static string GetShortHashString(string text)
        {
            return ComputeSha256Hash(text).Substring(0, 8).ToUpperInvariant();
        }

        public static string ConvertByteArrayToStrHex(byte[] data)
        {
            var builder = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
                builder.Append(b.ToString("X2"));
            return builder.ToString();
        }

        public static string EncodeBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
