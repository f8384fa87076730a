using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace RalsaZo.Utils
{
    public class CertificateHelper
    {
        public static void UploadCertificate(int clientID, string newFileName, Stream stream)
        {
            if(!IsCertificate(stream))
                throw new FileFormatException("Formato do arquivo inválido.");

            AmazonHelper.UploadStream(AmazonHelper.S3Places.Certificate, clientID, newFileName, stream, null);
        }

        public static bool IsCertificate(Stream stream)
        {
            byte[] bytes = null;
            try
            {
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);

                new X509Certificate2(bytes);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                // A PFX that needs its password does not open here but still reads as a PFX; any
                // other content that does not open is no certificate. The content type is asked,
                // not the exception's message, whose text follows the runtime's language.
                try
                {
                    return X509Certificate2.GetCertContentType(bytes) == X509ContentType.Pfx;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
