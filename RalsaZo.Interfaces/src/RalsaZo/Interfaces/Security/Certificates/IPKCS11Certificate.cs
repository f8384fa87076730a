/*
 * Adds the PKCS #11 locations of the certificate and keys, the library path, and the token that
 * holds them.
 */
namespace RalsaZo.Interfaces.Security.Certificates
{
    public interface IPKCS11Certificate : ICertificate
    {
        string CertificateURI { get; }
        string PrivateKeyURI { get; }
        string PublicKeyURI { get; }
        string LibraryPath { get; }
        IPKCS11TokenInformation Token { get; }
    }
}
