/*
 * Encrypt turns UTF-8 text into RC4 output written as hexadecimal, and Decrypt parses the
 * hexadecimal back to bytes. Both share Transform, since XOR with the same keystream undoes
 * itself.
 */
using System.Text;
using RalsaZo.Utils;

namespace RalsaZo.Library.Security
{
    /// <summary>
    /// RC4 with the key's text as key; the cipher text is written as upper-case hexadecimal.
    /// </summary>
    public static class RC4Helper
    {
        public static string Encrypt(object key, string text)
        {
            if (text == null)
                return null;
            return CryptographyHelper.ConvertByteArrayToStrHex(Transform(key, Encoding.UTF8.GetBytes(text)));
        }

        public static string Decrypt(object key, string cipherText)
        {
            if (cipherText == null)
                return null;
            // Two hex digits make one byte. An odd trailing digit is dropped by the integer
            // division, and a non-hex pair makes Convert.ToByte throw.
            var data = new byte[cipherText.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = System.Convert.ToByte(cipherText.Substring(i * 2, 2), 16);
            return Encoding.UTF8.GetString(Transform(key, data));
        }

        private static byte[] Transform(object key, byte[] data)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key.ToString());
            var s = new byte[256];
            for (int i = 0; i < 256; i++)
                s[i] = (byte)i;
            // Key scheduling: each round mixes one key byte into the permutation, repeating the
            // key when it is shorter than 256 bytes.
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + keyBytes[i % keyBytes.Length]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }
            var result = new byte[data.Length];
            // The state starts fresh on every call, so each message is encrypted from the start of
            // the keystream.
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return result;
        }
    }
}
