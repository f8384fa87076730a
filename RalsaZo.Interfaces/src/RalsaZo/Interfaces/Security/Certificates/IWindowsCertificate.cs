/*
 * Adds a settable link to a PKCS #11 certificate and a flag for that support.
 */
namespace RalsaZo.Interfaces.Security.Certificates
{
    public interface IWindowsCertificate : ICertificate
    {
        IPKCS11Certificate PKCS11Certificate { get; set; }
        bool HasPKCS11CertificateSupport { get; }
    }
}
