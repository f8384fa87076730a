using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace RalsaZo.Utils
{
    public class CertificateHelper
    {
        public static void UploadCertificate(int clientID, string newFileName, Stream stream)
        {
            // The type is checked before anything is uploaded; when the check fails the method
            // throws and nothing reaches storage.
            if(!IsCertificate(stream))
                throw new FileFormatException("Formato do arquivo inválido.");

            AmazonHelper.UploadStream(AmazonHelper.S3Places.Certificate, clientID, newFileName, stream, null);
        }

        public static bool IsCertificate(Stream stream)
        {
            try
            {
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);

                new X509Certificate2(bytes);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                // Only this message text rejects the bytes. Any other cryptographic error, such as
                // a PKCS#12 file opened without its password, still counts as a certificate.
                if (ex.Message.Contains("O objeto necessário não foi encontrado"))
                    return false;
                else
                    return true;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
