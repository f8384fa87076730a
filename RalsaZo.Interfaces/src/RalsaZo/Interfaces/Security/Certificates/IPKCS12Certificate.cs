/*
 * Adds the file path and password of a PKCS #12 certificate.
 */
namespace RalsaZo.Interfaces.Security.Certificates
{
    public interface IPKCS12Certificate : ICertificate
    {
        string CertificatePath { get; }
        string Password { get; }
    }
}
