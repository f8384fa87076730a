using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RalsaZo.Library
{
    /// <summary>
    /// AES with the given mode and padding. The key is the first keySize bytes of the password's
    /// hash; with IVPositionEnum.NoIV no IV travels with the cipher text.
    /// </summary>
    public class AesManager
    {
        public enum HashAlgorithmEnum
        {
            SHA256
        }

        public enum IVPositionEnum
        {
            NoIV
        }

        private readonly CipherMode cipherMode;
        private readonly PaddingMode paddingMode;
        private readonly HashAlgorithmEnum hashAlgorithm;
        private readonly int keySize;
        private readonly int ivSize;
        private readonly IVPositionEnum ivPosition;

        /// <summary>
        /// The same as SHA-256, a 16-byte key and no IV.
        /// </summary>
        public AesManager(CipherMode cipherMode, PaddingMode paddingMode)
            : this(cipherMode, paddingMode, HashAlgorithmEnum.SHA256, 16, 16, IVPositionEnum.NoIV)
        {
        }

        public AesManager(CipherMode cipherMode, PaddingMode paddingMode, HashAlgorithmEnum hashAlgorithm, int keySize, int ivSize, IVPositionEnum ivPosition)
        {
            this.cipherMode = cipherMode;
            this.paddingMode = paddingMode;
            this.hashAlgorithm = hashAlgorithm;
            this.keySize = keySize;
            this.ivSize = ivSize;
            this.ivPosition = ivPosition;
        }

        public string EncryptToBase64(string text, string password)
        {
            using (var aes = CreateAes(password))
            using (var encryptor = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public string DecryptFromBase64(string cipherTextBase64, string password)
        {
            using (var aes = CreateAes(password))
            using (var decryptor = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(cipherTextBase64);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private Aes CreateAes(string password)
        {
            byte[] hash;
            using (var sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password));
            }

            var aes = Aes.Create();
            aes.Mode = cipherMode;
            aes.Padding = paddingMode;
            aes.Key = hash.Take(keySize).ToArray();
            // NoIV: ECB needs none; any other mode gets a zero IV of ivSize bytes.
            aes.IV = new byte[ivSize];
            return aes;
        }
    }
}
