/*
 * Common view of a certificate from any source: the X.509 certificate, its chain, its RSA private
 * key, and whether a private key is present.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace RalsaZo.Interfaces.Security.Certificates
{
    public interface ICertificate
    {
        CertificateType Type { get; }
        X509Certificate2 X509Certificate { get; }
        X509Certificate2Collection CertificateChain { get; }
        RSA RSAPrivateKey { get; }
        bool HasPrivateKey { get; }
    }
}
