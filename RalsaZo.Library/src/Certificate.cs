using System.Security.Cryptography.X509Certificates;

namespace RalsaZo.Library
{
    public static class Certificate
    {
        /// <summary>
        /// An A1 certificate (PKCS#12) with its private key.
        /// </summary>
        public static X509Certificate2 GetCertificate(byte[] data, string password)
        {
            return new X509Certificate2(data, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// The certificate this host signs with: the PKCS#12 file named by the setting
        /// "HttpsCertificatePath", opened with "HttpsCertificatePassword".
        /// </summary>
        public static X509Certificate2 GetHttpsCertificate()
        {
            string path = Configuration.GetString("HttpsCertificatePath", null, true);
            return GetCertificate(System.IO.File.ReadAllBytes(path), Configuration.GetString("HttpsCertificatePassword"));
        }
    }
}
